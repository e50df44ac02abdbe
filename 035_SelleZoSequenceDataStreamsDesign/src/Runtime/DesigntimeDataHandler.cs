using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.DataStreams.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    /// <summary>
    /// Represents data handler.
    /// </summary>
    internal sealed class DesigntimeDataHandler : IRequestHandler
    {
        /// <summary>
        /// Routes each data view in a DataRequest to the handler factory registered for that view.
        /// </summary>
        private DataStreamDescriptor descriptor;

        /// <summary>
        /// Instantiates a new <see cref="DesigntimeDataHandler"/>.
        /// </summary>
        /// <param name="descriptor">The <see cref="DataStreamDescriptor"/>.</param>
        public DesigntimeDataHandler(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Processes the specified <see cref="IRequest"/>.
        /// </summary>
        /// <param name="request">The <see cref="IRequest"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
        /// <returns>The <see cref="IResponse"/>.</returns>
        public async Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // All data views run concurrently; one throwing handler faults the whole WhenAll,
            // whereas validation failures come back as per-view error responses.
            IResponse[] results = await Task.WhenAll(((DataRequest)request).DataViews.Select(dv => ExecuteDataViewAsync(dv, cancellationToken)));

            var response = new DataResponse()
            {
                Status = (int)ResponseStatusCode.OK
            };

            // Task.WhenAll keeps input order, so response entries line up with the requested data
            // views.
            foreach (var item in results)
            {
                response.DataViews.Add(item);
            }

            return response;
        }

        /// <summary>
        /// Executes the specified <see cref="DataViewRequest"/>.
        /// </summary>
        /// <param name="request">The <see cref="DataViewRequest"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
        /// <returns>The <see cref="IResponse"/>.</returns>
        private Task<IResponse> ExecuteDataViewAsync(DataViewRequest request, CancellationToken cancellationToken)
        {
            var dataViewId = request.Id;
            // An empty Guid counts as a missing id and gets 400 without a name, since there is
            // nothing to look up.
            if (Guid.Empty == dataViewId)
            {
                return Task.FromResult(CreateErrorResponse(
                    request,
                    null,
                    ResponseStatusCode.BadRequest,
                    Rs.ErrorDataViewNameIsRequired,
                    null));
            }

            // Unknown ids get 404 with the id string stored as the response name so the client can
            // match the failure.
            DataViewDescriptor dataViewDescriptor = this.descriptor.DataViewsDescriptors[dataViewId];
            if (dataViewDescriptor == null)
            {
                return Task.FromResult(CreateErrorResponse(
                    request,
                    dataViewId.ToString(),
                    ResponseStatusCode.NotFound,
                    string.Format(Rs.ErrorDataViewNotFound, dataViewId),
                    null));
            }

            var handler = dataViewDescriptor.HandlerFactory.CreateHandler(request);

            return handler.ProcessRequestAsync(request, cancellationToken);
        }

        /// <summary>
        /// Creates an error response.
        /// </summary>
        /// <param name="request">The <see cref="DataViewRequest"/>.</param>
        /// <param name="dataViewName">The data view name.</param>
        /// <param name="statusCode">The response status code.</param>
        /// <param name="statusDescription">The response status description.</param>
        /// <param name="ex">The exception used to create the error response.</param>
        /// <returns>The error response.</returns>
        private static IResponse CreateErrorResponse(DataViewRequest request, string dataViewName, ResponseStatusCode statusCode, string statusDescription, Exception ex)
        {
            var response = request.CreateErrorResponse<DataViewResponse>(statusCode, statusDescription, ex);
            response.Name = dataViewName;

            return response;
        }
    }
}
