/*
 * Declares two marker authorization policies with no members of their own. ComponentController
 * ties each one to its own handler factory, which is registered as an
 * IFilterRequestHandlerFactory.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.ExecutionContext;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    [Serializable, ComponentController(typeof(DesigntimeAuthorizationPolicyHandlerFactory), typeof(IFilterRequestHandlerFactory))]
    public sealed class DesigntimeAuthorizationPolicy : AuthorizationPolicy
    {
    }

    [Serializable, ComponentController(typeof(AuthenticatedUserAuthorizationPolicyHandlerFactory), typeof(IFilterRequestHandlerFactory))]
    public sealed class AuthenticatedUserAuthorizationPolicy : AuthorizationPolicy
    {
    }
}
