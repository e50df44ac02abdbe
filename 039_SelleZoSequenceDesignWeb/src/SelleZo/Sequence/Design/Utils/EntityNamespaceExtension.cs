using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Design.Utils
{
    /// <summary>
    /// Tells the entity model's namespaces apart by their scheme: "user" for the tables users
    /// make, "sys" for the system's tables, "sys.internal" for the system's internal ones, "ext" or
    /// "ext.&lt;connection&gt;" for external tables (the schemes the entity model workspace gives
    /// them), as the table pages and the form data source list use them.
    /// </summary>
    public static class EntityNamespaceExtension
    {
        private const string UserNamespacePrefix = "user";
        private const string SystemNamespacePrefix = "sys";
        private const string SystemInternalNamespacePrefix = SystemNamespacePrefix + ".internal";
        private const string ExternalNamespacePrefix = "ext";

        public static bool IsUserNamespace(this EntityNamespace ns)
        {
            return ns != null && ns.Scheme == UserNamespacePrefix;
        }

        public static bool IsSystemNamespace(this EntityNamespace ns)
        {
            return ns != null && ns.Scheme == SystemNamespacePrefix;
        }

        public static bool IsSystemInternalNamespace(this EntityNamespace ns)
        {
            return ns != null && ns.Scheme == SystemInternalNamespacePrefix;
        }

        public static bool IsExternalNamespace(this EntityNamespace ns)
        {
            return ns != null && ns.Scheme != null && ns.Scheme.StartsWith(ExternalNamespacePrefix);
        }
    }
}
