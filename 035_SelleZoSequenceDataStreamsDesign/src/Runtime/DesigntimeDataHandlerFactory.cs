using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    /// <summary>
    /// Represents a <see cref="DesigntimeDataHandler"/> factory.
    /// </summary>
    internal sealed class DesigntimeDataHandlerFactory : IDesigntimeRequestHandlerFactory
    {
        private readonly DataStreamDescriptor descriptor;

        /// <summary>
        /// Instantiates a new <see cref="DesigntimeDataHandlerFactory"/>.
        /// </summary>
        /// <param name="descriptor">The <see cref="DataStreamDescriptor"/>.</param>
        public DesigntimeDataHandlerFactory(DataStreamDescriptor descriptor)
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
            // The request is ignored; each call returns a fresh handler over the same descriptor.
            return new DesigntimeDataHandler(descriptor);
        }
    }
}
