using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.DataStreams.Contracts;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents the handler that handles DashboardRequest requests.
    /// </summary>
    internal sealed class DashboardHandler : IRequestHandler
    {
        private DataStreamDescriptor descriptor;

        /// <summary>
        /// Initializes a new instance of the DashboardHandler class using the specified DataStreamDescriptor.
        /// </summary>
        /// <param name="descriptor">A DataStreamDescriptor object.</param>
        public DashboardHandler(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Processes a DashboardRequest as an asynchronous operation.
        /// </summary>
        /// <param name="request">An IRequest object.</param>
        /// <param name="cancellationToken">Not currently supported.</param>
        /// <returns>Returns an IResponse object.</returns>
        public Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // The hard cast requires the request to be a DashboardRequest; any other request type
            // throws InvalidCastException.
            string dashboardName = ((DashboardRequest)request).Name;

            if (string.IsNullOrWhiteSpace(dashboardName))
            {
                return Task.FromResult(request.CreateErrorResponse(ResponseStatusCode.BadRequest, Rs.ErrorDashboardNameIsRequired));
            }

            // The indexer must return null for unknown names for the NotFound branch to be
            // reached.
            DashboardDescriptor descriptor = this.descriptor.DashboardDescriptors[dashboardName];

            if (descriptor == null)
            {
                return Task.FromResult(request.CreateErrorResponse(ResponseStatusCode.NotFound, string.Format(Rs.ErrorDashboardNotFound, dashboardName)));
            }

            return Task.FromResult((IResponse)new DashboardResponse()
                {
                    // The content is built lazily per request; serialization happens after the
                    // response is returned.
                    Status = (int)ResponseStatusCode.OK,
                    Dashboard = descriptor.DashboardBinding.GetContent(request)
                });
        }
    }
}
