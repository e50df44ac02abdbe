/*
 * Handles a data request that names several data views. DataHandlerFactory makes a new DataHandler
 * per request. The handler resolves each requested view through the stream descriptor, copies the
 * stream context's request properties onto each view request, and runs all views concurrently
 * through their own handler factories. Failures, cancellations, empty ids and unknown ids become
 * error entries in one OK DataResponse instead of failing the whole request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class DataHandlerFactory : IRequestHandlerFactory
    {
        private readonly DataStreamDescriptor descriptor;

        public DataHandlerFactory(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public IRequestHandler CreateHandler(IRequest request)
        {
            // The request is not inspected; each call gets a new handler for the same descriptor.
            return new DataHandler(descriptor);
        }
    }

    internal sealed class DataHandler : IRequestHandler
    {
        private DataStreamDescriptor descriptor;

        public DataHandler(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        #region IRequestHandler Members

        public async Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            var dataRequest = (DataRequest)request;
            var context = request.GetProperty<DataStreamContext>(DataStreamPropertyKeys.DataStreamContext);

            // Each view task goes through PostExecuteDataView with its DataViewRequest as state,
            // which turns faults into responses, so WhenAll completes normally. The results array
            // keeps the order of DataViews.
            var results = await Task.WhenAll(dataRequest.DataViews.Select(dv => this.ExecuteDataViewAsync(dv, context, cancellationToken).ContinueWith(PostExecuteDataView, dv)));

            // The overall status is OK even when some view responses carry error statuses.
            var response = new DataResponse { Status = (int)ResponseStatusCode.OK };
            foreach (var dvresponse in results)
            {
                response.DataViews.Add(dvresponse);
            }

            return response;
        }

        #endregion

        #region Privates

        private Task<IResponse> ExecuteDataViewAsync(DataViewRequest request, DataStreamContext context, CancellationToken cancellationToken)
        {
            var name = request.Id;

            // An empty Guid is rejected as BadRequest with a null Name, since there is no id to
            // echo back.
            if (Guid.Empty == name)
            {
                return Task.FromResult(CreateErrorResponse(request, null, ResponseStatusCode.BadRequest, Rs.ErrorDataViewNameIsRequired, null));
            }

            var dataViewDescriptor = this.descriptor.DataViewsDescriptors[name];
            if (dataViewDescriptor == null)
            {
                return Task.FromResult(CreateErrorResponse(request, name.ToString(), ResponseStatusCode.NotFound, string.Format(Rs.ErrorDataViewNotFound, name), null));
            }

            if (context != null)
            {
                // Copies the stream-level properties (context, runtime expression, user) so the
                // view's handler sees the same per-request state.
                request.SetProperties(context.Request.Properties);
            }

            return dataViewDescriptor.HandlerFactory.CreateHandler(request).ProcessRequestAsync(request, cancellationToken);
        }

        private IResponse PostExecuteDataView(Task<IResponse> task, object state)
        {
            var request = (DataViewRequest)state;

            // GetBaseException unwraps the AggregateException; its message becomes the status
            // description with InternalServerError.
            if (task.IsFaulted)
            {
                var ex = task.Exception.GetBaseException();
                return CreateErrorResponse(request, request.Id.ToString(), ResponseStatusCode.InternalServerError, ex.Message, task.Exception.GetBaseException());
            }

            // Cancellation is also reported as InternalServerError, with a fixed resource message.
            if (task.IsCanceled)
            {
                return CreateErrorResponse(request, request.Id.ToString(), ResponseStatusCode.InternalServerError, Rs.ErrorInternalServerError, null);
            }

            return task.Result;
        }

        private static IResponse CreateErrorResponse(DataViewRequest request, string dataViewName, ResponseStatusCode statusCode, string statusDescription, Exception ex)
        {
            var response = request.CreateErrorResponse<DataViewResponse>(statusCode, statusDescription, ex);
            // Name carries the view id as text so the caller can match an error to the view it
            // asked for.
            response.Name = dataViewName;
            return response;
        }

        #endregion
    }
}
