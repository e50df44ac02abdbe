/*
 * Handles one data stream request. It looks up the handler registered for the request's runtime
 * type, wraps it in a chain of filter handlers (authentication first, then the handler of each
 * authorization policy) and runs the wrapped chain. The list of filter factories is built once for
 * each request type and cached. Any exception becomes an InternalServerError response. Disposables
 * registered on the request, and the context's properties, are released whatever the outcome.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.ServiceStack;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class DataStreamRequestHandler : IRequestHandler
    {
        private readonly DataStreamDescriptor descriptor;
        /// <summary>
        /// May be null, in which case CreateFilterHandlerFactories adds only the authentication
        /// filter.
        /// </summary>
        private readonly IEnumerable<AuthorizationPolicyDescriptor> authorizationPolicyDescriptors;

        internal DataStreamRequestHandler(DataStreamDescriptor descriptor, IEnumerable<AuthorizationPolicyDescriptor> authorizationPolicyDescriptors)
        {
            // Only the descriptor is checked here; a null policy list is allowed.
            Guard.ArgumentNotNull(nameof(descriptor), descriptor);

            this.descriptor = descriptor;
            this.authorizationPolicyDescriptors = authorizationPolicyDescriptors;
        }

        public async Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            Type requestType = request.GetType();
            // The handler factory comes from the descriptor's configuration services and is chosen
            // by the request's concrete type.
            var factory = this.descriptor.Configuration.Services.GetService<IRequestHandlerFactories<IRequestHandlerFactory>>().GetFactory(requestType, this.descriptor);
            var requestHandler = factory.CreateHandler(request);

            // A factory that yields no handler gives a NotImplemented response before any context
            // exists, so nothing needs cleaning up on this path.
            if (requestHandler == null)
            {
                return request.CreateErrorResponse(ResponseStatusCode.NotImplemented, Rs.ErrorNoRequestHandlerForRequest);
            }

            IResponse response = null;
            DataStreamContext context = null;

            try
            {
                context = new DataStreamContext(request, this.descriptor);
                IList<IFilterRequestHandlerFactory> factories = filterHandlerFactoriesCache.GetOrAdd(requestType, this.CreateFilterHandlerFactories);

                // Wrapping from the last factory to the first leaves the first factory's handler
                // outermost. With [authentication, policyA, policyB], a request passes through
                // authentication, then policyA, then policyB, then the request handler.
                for (int index = factories.Count - 1; index >= 0; index--)
                {
                    requestHandler = factories[index].CreateHandler(request, requestHandler);
                }

                response = await requestHandler.ProcessRequestAsync(request, cancellationToken);
            }
            catch (Exception ex)
            {
                // Failures in context creation, filter wrapping or processing are traced when
                // error tracing is on, then returned as a response rather than rethrown.
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
                response = request.CreateErrorResponse(ResponseStatusCode.InternalServerError, Rs.ErrorInternalServerError, ex);
            }
            finally
            {
                request.DisposeRegisteredForDispose();
                // The context stays null when its constructor throws, so there is nothing to
                // detach.
                if (context != null)
                {
                    context.DetachProperties();
                }
            }

            return response;
        }

        /// <summary>
        /// Shared by concurrent requests. Under a race GetOrAdd may call
        /// CreateFilterHandlerFactories more than once for one type, but only one list is kept.
        /// </summary>
        private ConcurrentDictionary<Type, IList<IFilterRequestHandlerFactory>> filterHandlerFactoriesCache = new ConcurrentDictionary<Type, IList<IFilterRequestHandlerFactory>>();

        private IList<IFilterRequestHandlerFactory> CreateFilterHandlerFactories(Type requestType)
        {
            IList<IFilterRequestHandlerFactory> factories = new List<IFilterRequestHandlerFactory>();

            // Add authentication
            IFilterRequestHandlerFactory authenticationHandlerFactory = new AuthenticationRequestHandlerFactory();
            factories.Add(authenticationHandlerFactory);

            // Policies follow authentication in enumeration order, so authentication is always the
            // outermost filter.
            if (authorizationPolicyDescriptors != null)
            {
                foreach (var authorizationPolicyDescriptor in authorizationPolicyDescriptors)
                {
                    factories.Add(authorizationPolicyDescriptor.HandlerFactory);
                }
            }
            return factories;
        }
    }
}
