namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Gives a component the default policy: the rights stored for the user's roles.
    /// </summary>
    public sealed class DefaultResourceAuthorizationPolicyBuilder : IResourceAuthorizationPolicyBuilder
    {
        public void Build(ResourceAuthorizationPolicyBuilderContext context)
        {
            context.Policies.Add(new DefaultResourceAuthorizationPolicy());
        }
    }
}
