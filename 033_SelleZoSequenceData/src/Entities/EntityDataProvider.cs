using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Reflection;

namespace SelleZo.Sequence.Data.Entities
{
	internal sealed class EntityDataProvider : DataProvider
	{
		/// <summary>
		/// The metadata workspace is loaded once per application domain from resources in this
		/// assembly and shared by every connection.
		/// </summary>
		static EntityDataProvider()
		{
			// Under Mono, System.Data.Entity reads the model files' schemas and SQL Server's provider manifest
			// from the stand-in (stubs/); .NET Framework's holds its own.
			System.Data.Entity.Resources.EntityResources.Register();
			workspace = new MetadataWorkspace(
				new[] { "res://*/" }, 
				new[] { Assembly.GetExecutingAssembly() });
		}
	
		internal EntityDataProvider(string connectionString, DbProviderFactory storeFactory)
			: base("System.Data.EntityClient", connectionString, storeFactory)
		{
		}

		protected override DbConnection CreateConnection()
		{
			// Wraps the store connection built by the base class in an EntityConnection that uses
			// the shared metadata.
			return new EntityConnection(workspace, base.CreateConnection());
		}

		private static MetadataWorkspace workspace;
	}
}
