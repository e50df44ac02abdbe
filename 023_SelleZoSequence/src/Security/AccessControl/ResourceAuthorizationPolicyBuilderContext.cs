/*
 * Collects the policies that a component's policy builders add while it is built; the component
 * then keeps this same list.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Security.AccessControl
{
    public sealed class ResourceAuthorizationPolicyBuilderContext
    {
        private readonly List<DefaultResourceAuthorizationPolicy> policies = new List<DefaultResourceAuthorizationPolicy>();

        public IList<DefaultResourceAuthorizationPolicy> Policies
        {
            get { return policies; }
        }
    }
}
