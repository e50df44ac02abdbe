/*
 * Resolves and caches the physical path of the app's ~/Shared Resources/ folder.
 */
using System.Web.Hosting;

namespace SelleZo.Sequence.Flowtime.Services.Utility
{
	public static class PathUtil
	{
		private const string shareResourcesDirectory = "~/Shared Resources/";

		private static string sharedResourcesPhysicalPath;

		public static string SharedResourcesPhysicalPath
		{
			get
			{
				// Double-checked locking maps the path once; later reads return the cached string.
				if (sharedResourcesPhysicalPath == null)
				{
					lock (lockObj)
					{
						if (sharedResourcesPhysicalPath == null)
						{
							sharedResourcesPhysicalPath = HostingEnvironment.MapPath(shareResourcesDirectory);
						}
					}
				}

				return sharedResourcesPhysicalPath;
			}
		}

		public static string SharedResourcesVirtualPath
		{
			get { return shareResourcesDirectory; }
		}

		/// <summary>
		/// Static field initializers run before any static member is used, so the lock exists
		/// before the getter needs it.
		/// </summary>
		private static object lockObj = new object();
	}
}
