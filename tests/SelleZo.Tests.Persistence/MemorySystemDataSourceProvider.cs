using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;

namespace SelleZo.Tests.Persistence
{
	/// <summary>
	/// The tests' list of system tables, which the engine's system data manager reads when it is
	/// created: the memory store keeps none.
	/// </summary>
	public sealed class MemorySystemDataSourceProvider : IDbSystemDataSourceProvider
	{
		public void Initialize(NameValueCollection config)
		{
		}

		IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources()
		{
			return Enumerable.Empty<DbPredefinedDataSourceDefinition>();
		}

		IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources(Assembly assembly)
		{
			return Enumerable.Empty<DbPredefinedDataSourceDefinition>();
		}
	}
}
