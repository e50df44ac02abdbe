using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Security;
using System.Threading.Tasks;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	/// <summary>
	/// Creates an authentication handler for unauthenticated users.
	/// </summary>
	sealed class AuthenticatedUserAuthorizationPolicyHandlerFactory : IFilterRequestHandlerFactory
	{
		private AuthorizationPolicyDescriptor descriptor;
        
        /// <summary>
        /// Initializes a new instance of the AuthenticatedUserAuthorizationPolicyHandlerFactory class.
        /// </summary>
        /// <param name="descriptor">The authorization policy descriptor.</param>
        public AuthenticatedUserAuthorizationPolicyHandlerFactory(AuthorizationPolicyDescriptor descriptor)
		{
			this.descriptor = descriptor;
		}

        /// <summary>
        /// Create an authentication handler using the specified request and inner handler.
        /// </summary>
        /// <param name="request">The current request.</param>
        /// <param name="innerHandler">The inner request handler.</param>
        /// <returns>An authentication handler using the specified request and inner handler.</returns>
        public IRequestHandler CreateHandler(IRequest request, IRequestHandler innerHandler)
		{
			return new AuthenticatedUserAuthorizationPolicyHandler(descriptor, innerHandler);
		}

        /// <summary>
        /// Class for authentication handler for unauthenticated users.
        /// </summary>
        private class AuthenticatedUserAuthorizationPolicyHandler : RequestHandler
		{
			private AuthorizationPolicyDescriptor descriptor;

            /// <summary>
            /// Initializes a new instance of the AuthenticatedUserAuthorizationPolicyHandler class.
            /// </summary>
            /// <param name="descriptor">The authorization policy descriptor.</param>
            /// <param name="innerHandler">The inner request handler.</param>
            public AuthenticatedUserAuthorizationPolicyHandler(AuthorizationPolicyDescriptor descriptor, IRequestHandler innerHandler)
				:base(innerHandler)
			{
				this.descriptor = descriptor;
			}

            /// <summary>
            /// Process request async.
            /// </summary>
            /// <param name="request">The current request.</param>
            /// <param name="cancellationToken">The cancellation token.</param>
            /// <returns>The response task.</returns>
            public override Task<IResponse> ProcessRequestAsync(IRequest request, System.Threading.CancellationToken cancellationToken)
			{
				// A missing user is reported as a permission error rather than as an
				// authentication error.
				if (request.GetProperty<AuthenticatedUser>(DataStreamPropertyKeys.AuthenticatedUser) == null)
				{
					return Task.FromResult(request.CreateErrorResponse(ResponseStatusCode.Forbidden, Rs.ErrorPermissionsExpected));
				}

				// Only requests that pass this check reach the inner handler.
				return base.ProcessRequestAsync(request, cancellationToken);
			}
		}
	}
}
