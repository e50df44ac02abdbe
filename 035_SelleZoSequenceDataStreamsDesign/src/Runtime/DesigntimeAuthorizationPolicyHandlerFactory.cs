using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System;
using System.Threading.Tasks;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	/// <summary>
	/// Creates an authorization policy handler for designtime use.
	/// </summary>
	sealed class DesigntimeAuthorizationPolicyHandlerFactory : IFilterRequestHandlerFactory
	{
		private AuthorizationPolicyDescriptor descriptor;

        /// <summary>
        /// Initializes a new instance of the DesigntimeAuthorizationPolicyHandlerFactory class.
        /// </summary>
        /// <param name="descriptor">The authorization policy descriptor.</param>
        public DesigntimeAuthorizationPolicyHandlerFactory(AuthorizationPolicyDescriptor descriptor)
		{
			this.descriptor = descriptor;
		}

        /// <summary>
        /// Create an authorization policy handler using the specified request and inner handler.
        /// </summary>
        /// <param name="request">The current request.</param>
        /// <param name="innerHandler">The inner request handler.</param>
        /// <returns>An authorization policy handler for designtime use.</returns>
        public IRequestHandler CreateHandler(IRequest request, IRequestHandler innerHandler)
		{
			return new DesigntimeAuthorizationPolicyHandler(descriptor, innerHandler);
		}

        /// <summary>
        /// Class for authorization policy handler for designtime use.
        /// </summary>
        private class DesigntimeAuthorizationPolicyHandler : RequestHandler
		{
			private AuthorizationPolicyDescriptor descriptor;

            /// <summary>
            /// Initializes a new instance of the DesigntimeAuthorizationPolicyHandler class.
            /// </summary>
            /// <param name="descriptor">The authorization policy descriptor.</param>
            /// <param name="innerHandler">The inner request handler.</param>
            internal DesigntimeAuthorizationPolicyHandler(AuthorizationPolicyDescriptor descriptor, IRequestHandler innerHandler)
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
				// An authenticated user must already be on the request, or user is null and the
				// next line throws. The authenticated-user filter can ensure this when it runs
				// first.
				AuthenticatedUser user = request.GetProperty<AuthenticatedUser>(DataStreamPropertyKeys.AuthenticatedUser);

				IAuthorizationService authorizationService = WorkflowRuntime.Engine.GetService<IAuthorizationService>();
				var permissions = authorizationService.GetTablePermission(user.UserId, new Guid("86093b5e-e112-481e-966a-49d536f9197e"));

				// The comparison with Add is an exact equality test, so any other permission value
				// is refused unless the user has an administrator or developer role.
				if (!user.IsAdministrator && !user.IsDeveloper && permissions != TablePermissionAccess.Write)
				{
					return Task.FromResult(request.CreateErrorResponse(ResponseStatusCode.Forbidden, Rs.ErrorPermissionsExpected));
				}

				return base.ProcessRequestAsync(request, cancellationToken);
			}
		}
	}
}
