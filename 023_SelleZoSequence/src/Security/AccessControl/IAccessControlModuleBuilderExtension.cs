namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Takes part in building a module (e.g. adds virtual role providers).
    /// </summary>
    public interface IAccessControlModuleBuilderExtension
    {
        void OnBuild(AccessControlModuleBuilder builder, AccessControlServiceContext context);
    }
}
