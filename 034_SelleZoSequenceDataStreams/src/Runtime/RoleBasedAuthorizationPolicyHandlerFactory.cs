/*
 * Creates a filter handler for each request. The handler lets the request through only if the
 * workflow engine's access control service grants the current user Read access to the data stream
 * that owns the policy. Denied requests get a Forbidden error response at once and never reach the
 * inner handler. The factory keeps one policy descriptor and hands it to every handler it creates.
 */
using SelleZo.Sequence.DataStreams.Security.AccessControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class RoleBasedAuthorizationPolicyHandlerFactory : IFilterRequestHandlerFactory
    {
        private AuthorizationPolicyDescriptor descriptor;

        public RoleBasedAuthorizationPolicyHandlerFactory(AuthorizationPolicyDescriptor descriptor)
        {
            this.descriptor = descriptor;
        }

        public IRequestHandler CreateHandler(IRequest request, IRequestHandler innerHandler)
        {
            return new RoleBasedAuthorizationPolicyRequestHandler(this.descriptor, innerHandler);
        }

        private class RoleBasedAuthorizationPolicyRequestHandler : RequestHandler
        {
            private AuthorizationPolicyDescriptor descriptor;

            internal RoleBasedAuthorizationPolicyRequestHandler(AuthorizationPolicyDescriptor descriptor, IRequestHandler innerHandler)
                : base(innerHandler)
            {
                this.descriptor = descriptor;
            }

            public override Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
            {
                // Access is checked anew for every request, and nothing is cached in the handler.
                if (IsAuthorized() == false)
                {
                    return Task.FromResult(request.CreateErrorResponse(ResponseStatusCode.Forbidden, "Unauthorizaed"));
                }

                return base.ProcessRequestAsync(request, cancellationToken);
            }

            /// <summary>
            /// Verifies whether the current user has read access to the data stream that owns the policy
            /// </summary>
            /// <returns>true if is authorized</returns>
            private bool IsAuthorized()
            {
                // Resolves the service, the authorization manager and the current user from the
                // engine at call time, and checks them against the policy's Parent.
                return WorkflowRuntime.Engine
                    .GetService<IAccessControlService>()
                    .GetDataStreamAuthorizationManager()
                    .CheckAccess(DataStreamsAuthorizedActions.Read, this.descriptor.AuthorizationPolicy.Parent, WorkflowRuntime.Engine.GetCurrentUser());
            }
        }
    }
}
