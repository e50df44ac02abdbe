/*
 * Looks up localized strings from the engine's global ResourceManager, which is loaded once in the
 * static constructor.
 */
using System.Text;
using System.Resources;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public class RsManager
    {
        private static ResourceManager resource;

        static RsManager()
        {
            resource = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();
        }

        public static string GetString(string key)
        {
            // When a key has no resource, the key itself is returned. For example, an unknown
            // "Delete" comes back as "Delete".
            return resource.GetString(key) ?? key;
        }
    }
}
