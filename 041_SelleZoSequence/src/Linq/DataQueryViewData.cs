/*
 * Specializes the generic view data for IDataRow results. Each new item is an EntityDataRow built
 * from the query's element type. Any data derived from a data proxy stays a DataQueryViewData,
 * with this instance as its parent.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using System.Collections.Generic;
namespace SelleZo.Sequence.Linq
{
    internal class DataQueryViewData : EntityQueryViewData<IDataRow>
    {
        internal DataQueryViewData(IEntityQuery query, EntityQueryViewContext context)
            : base(query, context)
        { }

        internal DataQueryViewData(EntityQuery queryType,
            EntityQueryViewRawData rawData,        
            IDictionary<string, object> inParameters,
            IDictionary<string, object> outParameters,
            EntityQueryViewContext context)
            : base(queryType, rawData, inParameters, outParameters, context)
        { }

        internal DataQueryViewData(DataQueryViewData parent, EntityQueryViewDataProxy data)
            : base(parent, data)
        { }

        protected override IDataRow CreateItem()
        {
            // A fresh row is made on each call, built from QueryType.ElementType.
            return new EntityDataRow(QueryType.ElementType);
        }

        protected override EntityQueryViewData<IDataRow> CreateViewData(EntityQueryViewDataProxy dataProxy)
        {
            return new DataQueryViewData(this, dataProxy);
        }
    }
}
