using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A data view that runs a query of its entity model data source. A query that takes no
    /// parameters is filtered (Where), grouped (GroupBy), projected (Select) and ordered (OrderBy)
    /// with dynamic LINQ expressions over the query's rows; the where and order-by parameters give
    /// the values, or, with the AutoGenerate options, the clauses themselves.
    /// </summary>
    [Serializable]
    [ComponentController(typeof(EntityModelDataViewHandlerFactory), typeof(IRequestHandlerFactory))]
    [ComponentController(ComponentModel.Cm.DesigntimeEntityDataModelRequestHandlerFactory, ComponentModel.Cm.DesigntimeRequestHandlerFactoryBaseType)]
    public class EntityModelDataView : DataView
    {
        public EntityModelDataView() { }

        /// <summary>
        /// Name of the entity query of the model that the view runs.
        /// </summary>
        public string QueryName
        {
            get { return Get<string>("QueryName"); }
            set { Set<string>("QueryName", value); }
        }

        public string Where
        {
            get { return Get<string>("Where"); }
            set { Set<string>("Where", value); }
        }

        public string GroupBy
        {
            get { return Get<string>("GroupBy"); }
            set { Set<string>("GroupBy", value); }
        }

        public string Select
        {
            get { return Get<string>("Select"); }
            set { Set<string>("Select", value); }
        }

        public string OrderBy
        {
            get { return Get<string>("OrderBy"); }
            set { Set<string>("OrderBy", value); }
        }

        /// <summary>
        /// The where clause is built from the where parameters (each one an equality on the column of
        /// its name); Where must then be empty.
        /// </summary>
        public bool AutoGenerateWhereClause
        {
            get { return Get<bool>("AutoGenerateWhereClause"); }
            set { Set<bool>("AutoGenerateWhereClause", value); }
        }

        /// <summary>
        /// The order-by clause is built from the order-by parameters' values (column names); OrderBy
        /// must then be empty.
        /// </summary>
        public bool AutoGenerateOrderByClause
        {
            get { return Get<bool>("AutoGenerateOrderByClause"); }
            set { Set<bool>("AutoGenerateOrderByClause", value); }
        }
    }
}
