using System.Data.Odbc;

namespace SelleZo.Sequence.Data.Odbc
{
	/// <summary>
	/// The starter factory for Odbc data source executors.
	/// </summary>
	internal class OdbcDataSourceExecutorFactory : DbDataSourceExecutorFactory
	{
		/// <summary>
		/// One shared factory instance, created with the type and reused by every caller; it holds
		/// no per-call state.
		/// </summary>
		private static readonly DbDataSourceExecutorFactory instance = new OdbcDataSourceExecutorFactory();
		
		internal static DbDataSourceExecutorFactory Instance 
		{ 
			get { return instance; }
		}

		/// <summary>
		/// Create a Odbc data source executor.
		/// </summary>
		/// <param name="definition">The data source definition used to create a executor.</param>
		/// <returns>An initialized data source executor.</returns>
		protected override DbDataSourceExecutor Create(DbDataSourceDefinition definition)
		{
			// Each call returns a new executor bound to the given definition.
			return new OdbcDataSourceExecutor(definition);
		}
	}
}
