namespace SelleZo.Sequence.DataStreams.Runtime
{
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Threading;
    using Guard = SelleZo.Sequence.Utility.Guard;

    /// <summary>
    /// Provides access to the Data Stream dashboard filter binding.
    /// </summary> 
    public sealed class DashboardFilterDescriptor
    {
        /// <summary>
        /// Created lazily so the binding factory service is resolved only when the binding is first
        /// read.
        /// </summary>
        private Lazy<IDashboardFilterBinding> dashboardFilterBindingFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardFilterDescriptor"/> class.
        /// </summary>
        /// <param name="filter">Dashboard filter for which descriptor will be created.</param> 
        /// <param name="dataStreamDescriptor">Descriptor of the hosting data stream</param>
        public DashboardFilterDescriptor(DashboardFilter filter, DataStreamDescriptor dataStreamDescriptor)
        {
            Guard.ArgumentNotNull(nameof(filter), filter);
            Guard.ArgumentNotNull(nameof(dataStreamDescriptor), dataStreamDescriptor);

            this.DataStreamDescriptor = dataStreamDescriptor;
            this.DashboardFilter = filter;

            // ExecutionAndPublication runs CreateBinding at most once even under concurrent reads,
            // and every caller gets the same binding.
            dashboardFilterBindingFactory = new Lazy<IDashboardFilterBinding>(() => this.CreateBinding(), LazyThreadSafetyMode.ExecutionAndPublication);
        }

        internal DataStreamDescriptor DataStreamDescriptor { get; }

        internal DashboardFilter DashboardFilter { get; }

        /// <summary>
        /// Gets a <see cref="IDashboardFilterBinding"/> instance generated for this instance of the 
        /// <see cref="DashboardFilterDescriptor"/> class.
        /// </summary>
        public IDashboardFilterBinding DashboardFilterBinding => dashboardFilterBindingFactory.Value;

        private IDashboardFilterBinding CreateBinding()
        {
            return this.GetService<IDashboardFilterBindingFactory>().CreateBinding(this);
        }
    }
}
