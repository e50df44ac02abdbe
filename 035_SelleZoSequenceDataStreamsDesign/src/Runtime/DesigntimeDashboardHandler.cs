/*
 * Answers a design-time dashboard request by looking the dashboard up by name in the data stream
 * descriptor and returning its binding's content. All the work is synchronous, and each result,
 * error or success, is wrapped in an already completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    /// <summary>
    /// Handles dashboard request.
    /// </summary>
    public class DesigntimeDashboardHandler : IRequestHandler
    {
        private DataStreamDescriptor descriptor;
        private IRequest request;

        /// <summary>
        /// Instantiates a new <see cref="DesigntimeDashboardHandler"/>.
        /// </summary>
        /// <param name="descriptor">The <see cref="DataStreamDescriptor"/>.</param>
        /// <param name="request">The <see cref="IRequest"/>.</param>
        public DesigntimeDashboardHandler(DataStreamDescriptor descriptor, IRequest request)
        {
            this.descriptor = descriptor;
            this.request = request;
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="request">The <see cref="IRequest"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
        /// <returns>The <see cref="IResponse"/>.</returns>
        public Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // The cast throws if the request is not a DashboardRequest.
            var dashboardRequest = (DashboardRequest)request;

            var dashboardName = dashboardRequest.Name;
            // A null, empty or whitespace-only name yields a BadRequest response before any lookup
            // is tried.
            if (string.IsNullOrWhiteSpace(dashboardName))
            {
                return Task.FromResult(request.CreateErrorResponse(
                    ResponseStatusCode.BadRequest,
                    Rs.ErrorDashboardNameIsRequired));
            }

            var dashboardDescriptor = this.descriptor.DashboardDescriptors[dashboardName];
            // A null lookup result becomes a NotFound response with the requested name in its
            // message.
            if (dashboardDescriptor == null)
            {
                return Task.FromResult(request.CreateErrorResponse(
                    ResponseStatusCode.NotFound,
                    string.Format(Rs.ErrorDashboardNotFound, dashboardName)));
            }

            // The dashboard content is returned unwritten and is serialized later, using the
            // request passed to this method.
            return Task.FromResult((IResponse)new DashboardResponse
            {
                Status = (int)ResponseStatusCode.OK,
                Dashboard = dashboardDescriptor.DashboardBinding.GetContent(request)
            });
        }
    }
}
