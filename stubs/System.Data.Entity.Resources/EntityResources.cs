// Stand-in for the resources that Mono's build of System.Data.Entity lacks (the schemas of the model files and SQL
// Server's provider manifest): this assembly holds them under the names System.Data.Entity asks for, and hands them
// in when System.Data.Entity misses one. Where System.Data.Entity holds its own (.NET Framework), it is never asked.
using System.Data.Metadata.Edm;
using System.Reflection;

namespace System.Data.Entity.Resources
{
	/// <summary>
	/// Registers this assembly's resources for System.Data.Entity's missing ones.
	/// </summary>
	public static class EntityResources
	{
		private static readonly object sync = new object();
		private static bool registered;

		/// <summary>
		/// Answers the application domain's resource requests that System.Data.Entity can't serve itself, once
		/// per domain.
		/// </summary>
		public static void Register()
		{
			lock (sync)
			{
				if (!registered)
				{
					AppDomain.CurrentDomain.ResourceResolve += Resolve;
					registered = true;
				}
			}
		}

		private static Assembly Resolve(object sender, ResolveEventArgs args)
		{
			Assembly self = typeof(EntityResources).Assembly;
			if (args.RequestingAssembly == typeof(MetadataWorkspace).Assembly && self.GetManifestResourceInfo(args.Name) != null)
			{
				return self;
			}
			return null;
		}
	}
}
