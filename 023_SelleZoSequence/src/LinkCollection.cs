using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents all links in a workflow.
    /// </summary>
    [Serializable]
    public sealed class LinkCollection : WorkflowElementCollection<Link>, IPersistedWorkflowElementCollection
    {
        public LinkCollection(string qualifiedName, Workflow owner)
            : base(qualifiedName, owner)
        {
        }

        internal LinkCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Gets the Link with the specified ID.
        /// </summary>
        public Link this[Guid linkId]
        {
            // Relies on Items always being a LinkInternalCollection, which CreateItemsCollection
            // guarantees.
            get { return ((LinkInternalCollection)this.Items)[linkId]; }
        }
        

        /// <summary>
        /// Creates an internal collection that stores the workflow links.
        /// </summary>
        protected override ICollection<Link> CreateItemsCollection()
        {
            return new LinkInternalCollection((Workflow)this.Owner);
        }

        /// <summary>
        /// Loads a collection of workflow links.
        /// </summary>
        protected override ICollection<Link> LoadPersistedItems()
        {
            // Links are loaded into the same indexed collection type so that lookups by id work on
            // loaded data too.
            ICollection<Link> items = CreateItemsCollection();
            Owner.Context.Provider
                .GetService<IWorkflowDefinitionLoadService>()
                .LoadLinks((Workflow)this.Owner, items);
            return items;
        }

        #region LinkInternalCollection Class

        /// <summary>
        /// Represents an internal collection of links.
        /// </summary>
        [Serializable]
        private class LinkInternalCollection : System.Collections.ObjectModel.Collection<Link>
        {
            private IDictionary<Guid, Link> idToLinkMap;

            public LinkInternalCollection(Workflow owner)
            {
                // Only definition-context workflows keep an id map; other workflows fall back to a
                // linear scan on lookup. A collection being deserialized (cloned with a diagram
                // element into an edit context) has no owner yet and keeps no map either.
                if (owner?.Context is WorkflowDefinitionContext)
                {
                    this.idToLinkMap = new Dictionary<Guid, Link>();
                }
            }

            internal Link this[Guid id]
            {
                get
                {
                    Link link = null;

                    if (this.idToLinkMap != null)
                    {
                        this.idToLinkMap.TryGetValue(id, out link);
                    }
                    else
                    {
                        // Linear scan over all links; returns the first match, or null if none is
                        // found.
                        for (Int32 i = 0; i < this.Count; i++)
                        {
                            Link item = this[i];
                            if (item.Id == id)
                            {
                                link = item;
                                break;
                            }
                        }
                    }

                    return link;
                }
            }


            protected override void InsertItem(Int32 index, Link item)
            {
                base.InsertItem(index, item);
                UpdateMap(item);
            }

            protected override void SetItem(Int32 index, Link item)
            {
                base.SetItem(index, item);
                // The map key of the replaced item is not removed, so its old id can still resolve
                // to the new link.
                UpdateMap(item);
            }

            protected override void RemoveItem(Int32 index)
            {
                // The item is read before base removal, because after removal that index refers to
                // a different link.
                Link item = this[index];
                if (this.idToLinkMap != null)
                {
                    this.idToLinkMap.Remove(item.Id);
                }

                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                if (this.idToLinkMap != null)
                {
                    this.idToLinkMap.Clear();
                }
            }

            private void UpdateMap(Link item)
            {
                if (this.idToLinkMap != null)
                {
                    // Indexer assignment means a duplicate id overwrites the earlier map entry,
                    // and lookups return the last link added.
                    this.idToLinkMap[item.Id] = item;
                }
            }
        }

        #endregion
    }
}
