/*
 * Keeps a data stream's visuals, building on DataStreamElementCollection with a private inner list
 * that can also look visuals up by Id and by name. CreateItemsCollection supplies that list, and
 * LoadPersistedItems fills a fresh one through the IDataStreamDefinitionLoadService from the
 * owner's context. The inner list keeps its two dictionaries in step with every insert, replace,
 * remove and clear. When it was built without them, it scans the list instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public sealed class VisualCollection : DataStreamElementCollection<Visual>, IPersistedWorkflowElementCollection
    {
        public VisualCollection(string qualifiedName, DataStream owner) : base(qualifiedName, owner)
        { }

        private VisualCollection(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        /// <summary>
        /// Owner is cast to DataStream, so any other owner type makes this throw
        /// InvalidCastException. A null owner gives a list without dictionaries.
        /// </summary>
        protected override ICollection<Visual> CreateItemsCollection()
        {
            return new VisualCollectionInternal((DataStream)Owner);
        }

        protected override ICollection<Visual> LoadPersistedItems()
        {
            // A new, empty inner list is made on each call, and the load service fills it before
            // it is returned.
            ICollection<Visual> items = CreateItemsCollection();

            Owner.Context.Provider.GetService<IDataStreamDefinitionLoadService>().LoadVisuals((DataStream)Owner, items);

            return items;
        }

        /// <summary>
        /// Finds a visual by walking the items in order and returning the first with that Id, or
        /// null if none has it. It does not use the inner dictionary, so the cost grows with the
        /// count.
        /// </summary>
        public Visual this[Guid id]
        {
            get
            {
                foreach (Visual visual in this)
                {
                    if (visual.Id == id)
                        return visual;
                }

                return null;
            }
        }

        #region VisualCollectionInternal

        private class VisualCollectionInternal : System.Collections.ObjectModel.Collection<Visual>
        {
            private IDictionary<Guid, Visual> idToVisualMap;
            private IDictionary<string, Visual> nameToVisualMap;

            /// <summary>
            /// The dictionaries are made only when the owner and its Context are both non-null.
            /// Otherwise both stay null and the indexers below scan the list.
            /// </summary>
            public VisualCollectionInternal(DataStream owner)
            {
                if (owner != null && owner.Context != null)
                {
                    this.idToVisualMap = new Dictionary<Guid, Visual>();
                    this.nameToVisualMap = new Dictionary<string, Visual>();
                }
            }

            /// <summary>
            /// With the dictionary present this is one hash lookup. Without it, a scan from index 0
            /// returns the first match. Either way a miss gives null.
            /// </summary>
            internal Visual this[Guid id]
            {
                get
                {
                    Visual visual = null;

                    if (this.idToVisualMap != null)
                    {
                        this.idToVisualMap.TryGetValue(id, out visual);
                    }
                    else
                    {
                        for (int i = 0; i < this.Count; i++)
                        {
                            Visual item = this[i];

                            if (item.Id == id)
                            {
                                visual = item;
                                break;
                            }
                        }
                    }

                    return visual;
                }
            }

            internal Visual this[string name]
            {
                get
                {
                    Visual visual = null;

                    if (this.nameToVisualMap != null)
                    {
                        this.nameToVisualMap.TryGetValue(name, out visual);
                    }
                    else
                    {
                        for (int i = 0; i < this.Count; i++)
                        {
                            Visual item = this[i];

                            // This fallback ignores case, so a visual named "Sales" is found by
                            // "sales".
                            if (string.Compare(item.Name, name, true) == 0)
                            {
                                visual = item;
                                break;
                            }
                        }
                    }

                    return visual;
                }
            }

            /// <summary>
            /// The new item is mapped here, and the entry for the item it replaces is taken out
            /// first.
            /// </summary>
            protected override void SetItem(int index, Visual item)
            {
                // The old entries are removed before the new item is mapped. Replacing a visual
                // with one of the same Id therefore removes and then re-adds that Id, leaving one
                // entry. The reverse order would drop the new item's entry.
                Visual old = this[index];
                if (idToVisualMap != null)
                {
                    idToVisualMap.Remove(old.Id);
                }
                if (nameToVisualMap != null && old.Name != null)
                {
                    nameToVisualMap.Remove(old.Name);
                }
                base.SetItem(index, item);
                UpdateMap(item);
            }

            protected override void InsertItem(int index, Visual item)
            {
                // UpdateMap overwrites by key, so a second visual with an existing Id or name
                // takes over that entry.
                base.InsertItem(index, item);
                UpdateMap(item);
            }

            protected override void RemoveItem(int index)
            {
                // The item is read before base.RemoveItem, because after the removal the index
                // points at another item or past the end.
                Visual currentItem = this[index];

                if (this.idToVisualMap != null)
                    this.idToVisualMap.Remove(currentItem.Id);

                if (this.nameToVisualMap != null && currentItem.Name != null)
                    this.nameToVisualMap.Remove(currentItem.Name);

                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();

                if (this.idToVisualMap != null)
                    this.idToVisualMap.Clear();

                if (this.nameToVisualMap != null)
                    this.nameToVisualMap.Clear();
            }

            private void UpdateMap(Visual item)
            {
                if (this.idToVisualMap != null)
                    this.idToVisualMap[item.Id] = item;

                if (this.nameToVisualMap != null)
                {
                    string name = item.Name;

                    // Visuals with a null or empty name stay in the list and the Id map but get no
                    // entry in the name map.
                    if (!string.IsNullOrEmpty(name))
                        this.nameToVisualMap[name] = item;
                }
            }
        }
        #endregion
    }
}
