using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Lets a request through when the current user holds the Read action on the data stream
    /// through its roles.
    /// </summary>
    [Serializable]
    [ComponentController(typeof(RoleBasedAuthorizationPolicyHandlerFactory), typeof(IFilterRequestHandlerFactory))]
    public class RoleBasedAuthorizationPolicy : AuthorizationPolicy
    {
        public RoleBasedAuthorizationPolicy() { }
    }
}
