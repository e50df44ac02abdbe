using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    /// <summary>
    /// Represents a <see cref="DesigntimeDashboardHandler"/> factory.
    /// </summary>
    internal sealed class DesigntimeDashboardHandlerFactory : IDesigntimeRequestHandlerFactory
    {
        /// <summary>
        /// Every handler created shares this one stream descriptor.
        /// </summary>
        private readonly DataStreamDescriptor descriptor;

        /// <summary>
        /// Instantiates a new <see cref="DesigntimeDashboardHandlerFactory"/>.
        /// </summary>
        /// <param name="descriptor">The <see cref="DataStreamDescriptor"/>.</param>
        public DesigntimeDashboardHandlerFactory(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Creates the handler.
        /// </summary>
        /// <param name="request">The <see cref="IRequest"/>.</param>
        /// <returns>The <see cref="IRequestHandler"/>.</returns>
        public IRequestHandler CreateHandler(IRequest request)
        {
            // A new handler is created per request; the request is captured but not otherwise used
            // here.
            return new DesigntimeDashboardHandler(descriptor, request);
        }
    }
}
