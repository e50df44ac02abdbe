using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The data views of a data stream. Each view is stored as its own package part and loaded
    /// through the definition load service of the data stream's context.
    /// </summary>
    [Serializable]
    public sealed class DataViewCollection : DataStreamElementCollection<DataView>, IPersistedWorkflowElementCollection
    {
        public DataViewCollection(string qualifiedName, DataStream owner) : base(qualifiedName, owner) { }
        private DataViewCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Returns null when no view has this id.
        /// </summary>
        public DataView this[Guid id]
        {
            get
            {
                foreach (DataView item in this)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        protected override ICollection<DataView> LoadPersistedItems()
        {
            ICollection<DataView> items = CreateItemsCollection();
            this.Owner.Context.Provider.GetService<IDataStreamDefinitionLoadService>().LoadDataViews((DataStream)Owner, items);
            return items;
        }
    }
}
