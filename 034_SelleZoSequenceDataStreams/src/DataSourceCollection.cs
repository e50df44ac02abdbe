/*
 * Collection of a data stream's data sources, with lookup by name or by Id. The public indexers
 * scan the items in order and return the first match or null, and name matching ignores case.
 * Items are held in an inner Collection. When the owning DataStream has a Context, that inner
 * collection keeps Id and name dictionaries in step with every insert, replace, remove and clear.
 * LoadPersistedItems builds the inner collection and asks the IDataStreamDefinitionLoadService
 * from the owner's context to fill it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public sealed class DataSourceCollection : DataStreamElementCollection<DataSource>, IPersistedWorkflowElementCollection
    {
        public DataSourceCollection(string qualifiedName, DataStream owner) : base(qualifiedName, owner) { }
        private DataSourceCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Linear, ordinal, case-insensitive scan. With sources named Sales and sales, the one
        /// earlier in the collection is returned.
        /// </summary>
        public DataSource this[string name]
        {
            get
            {
                foreach (DataSource item in this)
                {
                    if (String.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Linear scan that returns the first source with this Id, or null when none matches.
        /// </summary>
        public DataSource this[Guid id]
        {
            get
            {
                foreach (DataSource item in this)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        protected override ICollection<DataSource> CreateItemsCollection()
        {
            // Owner is cast to DataStream, so an owner of any other type throws
            // InvalidCastException here. The inner collection uses that owner to decide whether to
            // build its maps.
            return new DataSourceCollectionInternal((DataStream)Owner);
        }

        protected override ICollection<DataSource> LoadPersistedItems()
        {
            ICollection<DataSource> items = CreateItemsCollection();
            // The load service is resolved from the owner's context provider on every load, and it
            // fills the collection passed to it.
            this.Owner.Context.Provider.GetService<IDataStreamDefinitionLoadService>().LoadDataSources((DataStream)Owner, items);
            return items;
        }

        private class DataSourceCollectionInternal : Collection<DataSource>
        {
            /// <summary>
            /// Both maps stay null when the owner or its Context is null. In that case each inner
            /// indexer falls back to a linear scan.
            /// </summary>
            IDictionary<Guid, DataSource> idToDashboardMap;
            IDictionary<string, DataSource> nameToDashboardMap;

            public DataSourceCollectionInternal(DataStream owner)
            {
                if (owner != null && owner.Context != null)
                {
                    idToDashboardMap = new Dictionary<Guid, DataSource>();
                    nameToDashboardMap = new Dictionary<string, DataSource>();
                }
            }

            internal DataSource this[Guid id]
            {
                get
                {
                    DataSource item = null;
                    if (idToDashboardMap != null)
                    {
                        idToDashboardMap.TryGetValue(id, out item);
                    }
                    else
                    {
                        for (int i = 0; i < this.Count; i++)
                        {
                            DataSource target = this[i];
                            if (target.Id == id)
                            {
                                item = target;
                                break;
                            }
                        }
                    }
                    return item;
                }
            }

            /// <summary>
            /// The name map uses the default, case-sensitive comparer, while the fallback scan
            /// ignores case. Whether Sales finds sales therefore depends on whether the maps were
            /// built.
            /// </summary>
            internal DataSource this[string name]
            {
                get
                {
                    DataSource item = null;
                    if (nameToDashboardMap != null)
                    {
                        nameToDashboardMap.TryGetValue(name, out item);
                    }
                    else
                    {
                        for (int i = 0; i < this.Count; i++)
                        {
                            DataSource target = this[i];
                            if (String.Compare(target.Name, name, true) == 0)
                            {
                                item = target;
                                break;
                            }
                        }
                    }
                    return item;
                }
            }

            protected override void SetItem(int index, DataSource item)
            {
                // The entries of the item being replaced are taken out of the maps first.
                DataSource old = this[index];
                if (idToDashboardMap != null)
                {
                    idToDashboardMap.Remove(old.Id);
                }
                if (nameToDashboardMap != null && old.Name != null)
                {
                    nameToDashboardMap.Remove(old.Name);
                }
                // The new item is stored first and only then indexed by UpdateMap.
                base.SetItem(index, item);
                UpdateMap(item);
            }

            protected override void InsertItem(int index, DataSource item)
            {
                base.InsertItem(index, item);
                UpdateMap(item);
            }


            protected override void RemoveItem(int index)
            {
                // Map entries are removed by this item's Id and name. If another item shares that
                // key, it loses its map entry too.
                DataSource removed = this[index];
                if (idToDashboardMap != null)
                {
                    idToDashboardMap.Remove(removed.Id);
                }
                if (nameToDashboardMap != null && removed.Name != null)
                {
                    nameToDashboardMap.Remove(removed.Name);
                }
                base.RemoveItem(index);
            }

            /// <summary>
            /// The base list is cleared first and then both maps are emptied, so neither map keeps
            /// entries for items that are gone.
            /// </summary>
            protected override void ClearItems()
            {
                base.ClearItems();
                if (idToDashboardMap != null)
                {
                    idToDashboardMap.Clear();
                }
                if (nameToDashboardMap != null)
                {
                    nameToDashboardMap.Clear();
                }
            }

            /// <summary>
            /// Later items overwrite entries with the same key, so with duplicate Ids the map
            /// returns the item inserted last. Null or empty names are not indexed. The name is
            /// read at this moment, so renaming an item afterwards leaves it under its old key.
            /// </summary>
            private void UpdateMap(DataSource item)
            {
                if (idToDashboardMap != null)
                {
                    idToDashboardMap[item.Id] = item;
                }
                if (nameToDashboardMap != null)
                {
                    string name = item.Name;
                    if (!String.IsNullOrEmpty(name))
                    {
                        nameToDashboardMap[name] = item;
                    }
                }
            }
        }
    }
}
