/*
 * Resolves a handler for a single data view request by looking up the view's descriptor by id and
 * delegating to that view's own handler factory. Unlike DataHandler, which turns these cases into
 * error responses, an empty or unknown id throws InvalidOperationException here.
 */
using System;

using SelleZo.Sequence.DataStreams.Contracts;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class DataViewHandlerFactory : IRequestHandlerFactory
    {
        private readonly DataStreamDescriptor descriptor;

        public DataViewHandlerFactory(DataStreamDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public IRequestHandler CreateHandler(IRequest request)
        {
            var name = ((DataViewRequest)request).Id;

            if (Guid.Empty == name)
            {
                // The cast above also throws if the request is not a DataViewRequest.
                throw new InvalidOperationException();
            }

            var descriptor = this.descriptor.DataViewsDescriptors[name];
            if (descriptor == null)
            {
                throw new InvalidOperationException();
            }

            return descriptor.HandlerFactory.CreateHandler(request);
        }
    }
}
