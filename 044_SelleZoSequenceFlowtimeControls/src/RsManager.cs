/*
 * Looks up text in the runtime's global ResourceManager, which is fetched once when the type is
 * first used; a missing key returns the key itself.
 */
using System.Text;
using System.Resources;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public abstract class RsManager
    {
        private static ResourceManager resource;

        static RsManager()
        {
            resource = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();
        }

        public static string GetString(string key)
        {
            return resource.GetString(key) ?? key;
        }
    }
}
