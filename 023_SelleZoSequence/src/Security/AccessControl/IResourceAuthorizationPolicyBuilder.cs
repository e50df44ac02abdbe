namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Adds its policies to a component being built.
    /// </summary>
    public interface IResourceAuthorizationPolicyBuilder
    {
        void Build(ResourceAuthorizationPolicyBuilderContext context);
    }
}
