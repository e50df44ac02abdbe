using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A view of data that a data stream serves: which rows of a data source, filtered and ordered by
    /// its parameters. The request handler that runs it is the view type's component controller.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class DataView : DataStreamElement, IPersistedWorkflowElement
    {
        protected DataView() { }

        [DataMember]
        public Guid Id
        {
            get { return Get<Guid>("Id"); }
        }

        [DataMember]
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set<string>("Name", value); }
        }

        /// <summary>
        /// The data source the view reads.
        /// </summary>
        public DataSourceReference DataSourceReference
        {
            get { return Get<DataSourceReference>("DataSourceReference"); }
            set { Set<DataSourceReference>("DataSourceReference", value); }
        }

        /// <summary>
        /// Name of the referenced data source, or null when the view references none.
        /// </summary>
        public string DataSourceName
        {
            get { return DataSourceReference?.DataSource?.Name; }
        }

        public ParameterCollection WhereParameters
        {
            get { return GetOrCreate<ParameterCollection>("WhereParameters"); }
        }

        public ParameterCollection OrderByParameters
        {
            get { return GetOrCreate<ParameterCollection>("OrderByParameters"); }
        }

        protected override void Init()
        {
            base.Init();

            if (Id == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }
        }
    }
}
