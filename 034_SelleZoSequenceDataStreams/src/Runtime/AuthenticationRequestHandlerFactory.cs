/*
 * Builds a filter handler that stops any request made with no current authenticated user,
 * answering Forbidden. Otherwise the handler stores that user in the request properties and passes
 * the request on to the inner handler. Each CreateHandler call makes a new handler that holds only
 * the inner handler.
 */
using SelleZo.Sequence.Security;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class AuthenticationRequestHandlerFactory : IFilterRequestHandlerFactory
    {
        public IRequestHandler CreateHandler(IRequest request, IRequestHandler innerHandler)
        {
            return new AuthenticationRequestHandler(innerHandler);
        }

        private class AuthenticationRequestHandler : RequestHandler
        {
            internal AuthenticationRequestHandler(IRequestHandler innerHandler)
                : base(innerHandler)
            {
            }

            public override Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
            {
                AuthenticatedUser currentUser = SecurityManager.CurrentAuthenticatedUser;

                if (currentUser == null)
                {
                    // Returns at once without calling the inner handler, so nothing further down
                    // the chain runs for anonymous requests.
                    return Task.FromResult(request.CreateErrorResponse(ResponseStatusCode.Forbidden, Rs.ErrorAuthenticatedUserExpected));
                }

                request.Properties.Add(DataStreamPropertyKeys.AuthenticatedUser, currentUser);

                return base.ProcessRequestAsync(request, cancellationToken);
            }
        }
    }
}
