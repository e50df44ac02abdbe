using System;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a descriptor object for DataStream dashboards.
    /// </summary>
    public sealed class DashboardDescriptor
    {
        private Lazy<IDashboardBinding> dashboardFactory;

        /// <summary>
        /// Initializes a new instance of the DashboardDescriptor class using the specified Dashboard and DataStreamDescriptor.
        /// </summary>
        /// <param name="dashboard">A Dashboard object.</param>
        /// <param name="dataStreamDescriptor">A DataStreamDescriptor object.</param>
        public DashboardDescriptor(Dashboard dashboard, DataStreamDescriptor dataStreamDescriptor)
        {
            // Creation is deferred until first use and runs once even under concurrent requests.
            // An exception from the factory is cached and rethrown on later accesses.
            this.dashboardFactory = new Lazy<IDashboardBinding>(CreateDashboardBinding, LazyThreadSafetyMode.ExecutionAndPublication);
            this.DataStreamDescriptor = dataStreamDescriptor;
            this.Dashboard = dashboard;
        }

        internal DataStreamDescriptor DataStreamDescriptor { get; }

        internal IDashboardBinding DashboardBinding => this.dashboardFactory.Value;

        internal Dashboard Dashboard { get; }

        private IDashboardBinding CreateDashboardBinding()
        {
            // The binding factory is looked up from services when first needed, not when the
            // descriptor is built.
            return this.GetService<IDashboardBindingFactory>().CreateBinding(this);
        }
    }
}
