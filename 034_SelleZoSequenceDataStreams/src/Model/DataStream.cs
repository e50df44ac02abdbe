using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A data stream definition: its data sources and the data views over them, the visuals and
    /// dashboards that show the views, the dashboard filters, KPIs and the authorization policies
    /// that guard it. Stored as one package whose parts hold the persisted children.
    /// </summary>
    [Serializable]
    [DataContract]
    [ValidationProvider(typeof(DataStreamValidationProvider))]
    [Designer(ComponentModel.Cm.DataStreamWebDesigner, typeof(IWebDesigner))]
    [Designer(ComponentModel.Cm.DataStreamWebRootDesigner, typeof(IWebRootDesigner))]
    public class DataStream : DataStreamElement, IPersistedWorkflowElement
    {
        /// <summary>
        /// Runtime state the engine keeps with the definition (its descriptor); never stored.
        /// </summary>
        [NonSerialized]
        private object state;

        public DataStream() { }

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

        public string Alias
        {
            get { return Get<string>("Alias"); }
            set { Set<string>("Alias", value); }
        }

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set<string>("Description", value); }
        }

        /// <summary>
        /// The folder the data stream is filed under; "Container/Name" is its qualified name.
        /// </summary>
        public string Container
        {
            get { return Get<string>("Container"); }
            set { Set<string>("Container", value); }
        }

        public DateTime CreatedAt
        {
            get { return Get<DateTime>("CreatedAt"); }
            set { Set<DateTime>("CreatedAt", value); }
        }

        public int CreatedById
        {
            get { return Get<int>("CreatedById"); }
            set { Set<int>("CreatedById", value); }
        }

        public DateTime UpdatedAt
        {
            get { return Get<DateTime>("UpdatedAt"); }
            set { Set<DateTime>("UpdatedAt", value); }
        }

        public int UpdatedById
        {
            get { return Get<int>("UpdatedById"); }
            set { Set<int>("UpdatedById", value); }
        }

        public DataSourceCollection DataSources
        {
            get { return GetOrCreate<DataSourceCollection>("DataSources"); }
        }

        public DataViewCollection DataViews
        {
            get { return GetOrCreate<DataViewCollection>("DataViews"); }
        }

        public VisualCollection Visuals
        {
            get { return GetOrCreate<VisualCollection>("Visuals"); }
        }

        public DashboardCollection Dashboards
        {
            get { return GetOrCreate<DashboardCollection>("Dashboards"); }
        }

        public DashboardFilterCollection DashboardFilters
        {
            get { return GetOrCreate<DashboardFilterCollection>("DashboardFilters"); }
        }

        public KpiCollection Kpis
        {
            get { return GetOrCreate<KpiCollection>("Kpis"); }
        }

        public AuthorizationPolicyCollection AuthorizationPolicies
        {
            get { return GetOrCreate<AuthorizationPolicyCollection>("AuthorizationPolicies"); }
        }

        [Browsable(false)]
        internal object State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        protected override void Init()
        {
            base.Init();

            // A loaded data stream keeps its id; a new one gets a fresh id.
            if (Id == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }
        }
    }
}
