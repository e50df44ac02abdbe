/*
 * Answers a request for one tile of a named dashboard in the data stream the handler was built
 * for. It finds the dashboard, then the tile binding by id, and returns the binding's content in a
 * response with status 200. Each failed lookup produces a NotFound error response instead. The
 * work runs synchronously and is wrapped in a completed task.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using SelleZo.Sequence.DataStreams.Design.Contracts;
    using System;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class DashboardTileHandler : IRequestHandler
    {
        private DataStreamDescriptor descriptor;

        public DashboardTileHandler(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // The cast throws InvalidCastException if the handler is given any other request type.
            var typedRequest = (DashboardTileRequest)request;
            string dashboardName = typedRequest.DashboardName;
            Guid tileId = typedRequest.TileId;

            DashboardDescriptor dashboardDescriptor = descriptor.DashboardDescriptors[dashboardName];
            if (dashboardDescriptor == null)
            {
                return Task.FromResult<IResponse>(request.CreateErrorResponse(ResponseStatusCode.NotFound, "Dashboard cannot be found"));
            }

            if(tileId == Guid.Empty)
            {
                return Task.FromResult<IResponse>(request.CreateErrorResponse(ResponseStatusCode.NotFound, "Tile cannot be found"));
            }

            // SingleOrDefault throws if two bindings share the tile id, and it returns null when
            // none matches.
            TileBinding tileBinding = ((System.Collections.Generic.IEnumerable<TileBinding>)dashboardDescriptor.DashboardBinding).SingleOrDefault(t => t.TileId == tileId);
            if (tileBinding == null)
            {
                return Task.FromResult<IResponse>(request.CreateErrorResponse(ResponseStatusCode.NotFound, "Tile cannot be found"));
            }

            var response = new DashboardTileResponse { Status = (int)HttpStatusCode.OK, Tile = tileBinding.GetContent(request) };
            return Task.FromResult<IResponse>(response);
        }
    }
}
