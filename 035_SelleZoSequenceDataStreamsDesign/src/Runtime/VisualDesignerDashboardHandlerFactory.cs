using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	/// <summary>
	/// Creates a handler for visual designer dashboard requests.
	/// </summary>
	sealed class VisualDesignerDashboardHandlerFactory : IRequestHandlerFactory
	{
		private readonly DataStreamDescriptor descriptor;

        /// <summary>
        /// Initializes a new instance of the VisualDesignerDashboardHandlerFactory class.
        /// </summary>
        /// <param name="descriptor">The current datastream descriptor.</param>
        public VisualDesignerDashboardHandlerFactory(DataStreamDescriptor descriptor)
		{
			this.descriptor = descriptor;
		}

        /// <summary>
        /// Create a request handler using the specified request.
        /// </summary>
        /// <param name="request">The current request.</param>
        /// <returns>A request handler using the specified request.</returns>
        public IRequestHandler CreateHandler(IRequest request)
		{
            // A new handler is created for each request; all handlers share the same descriptor.
            return new VisualDesignerDashboardHandler(descriptor);
        }
	}
}
