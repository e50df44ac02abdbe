namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a Dashboard request handler factory class.
    /// </summary>
    internal sealed class DashboardHandlerFactory : IRequestHandlerFactory
    {
        private readonly DataStreamDescriptor descriptor;

        /// <summary>
        /// Initializes a new instance of the DashboardHandlerFactory class using the specified DataStreamDescriptor.
        /// </summary>
        /// <param name="descriptor">A DataStreamDescriptor object.</param>
        public DashboardHandlerFactory(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Creates a new instance of a DataStream request handler.
        /// </summary>
        /// <param name="request">An IRequest object.</param>
        /// <returns>Returns a DataStream request handler object.</returns>
        public IRequestHandler CreateHandler(IRequest request)
        {
            // A new handler is created per request; all handlers share the same descriptor.
            return new DashboardHandler(this.descriptor);
        }
    }
}
