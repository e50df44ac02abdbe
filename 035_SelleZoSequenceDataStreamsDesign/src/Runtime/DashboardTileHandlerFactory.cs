/*
 * Creates request handlers for dashboard tiles: each CreateHandler call returns a new
 * DashboardTileHandler built from the descriptor given at construction, and the request itself is
 * ignored.
 */
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    sealed class DashboardTileHandlerFactory : IRequestHandlerFactory
    {
        private readonly DataStreamDescriptor descriptor;

        public DashboardTileHandlerFactory(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public IRequestHandler CreateHandler(IRequest request)
        {
            return new DashboardTileHandler(descriptor);
        }
    }
}
