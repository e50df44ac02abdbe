/*
 * Fetches the engine's global ResourceManager on first use, caches it in a static field, and falls
 * back to the key when a lookup finds nothing.
 */
using System.Resources;

namespace SelleZo.Sequence.Runtime.Web.UI.Localization
{
	public class RsManager
	{
		public static ResourceManager Current
		{
			get
			{
				if (resource == null)
				{
					resource = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();
				}

				return resource;
			}
		}

		public static string GetString(string key)
		{
			// For example, GetString("Logout") returns "Logout" when the resource file has no such
			// entry.
			return Current.GetString(key) ?? key;
		}

		static ResourceManager resource = null;
	}
}
