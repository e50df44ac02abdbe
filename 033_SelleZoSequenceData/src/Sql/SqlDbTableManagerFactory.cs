using SelleZo.Sequence.Configuration;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// SQL database table manager factory.
	/// </summary>
	internal sealed class SqlDbTableManagerFactory : DbTableManagerFactory
	{
        /// <summary>
        /// Instance.
        /// </summary>
        private static readonly DbTableManagerFactory instance = new SqlDbTableManagerFactory();
        /// <summary>
        /// The factory holds no per-call state, so one shared instance serves every caller.
        /// </summary>
        internal static DbTableManagerFactory Instance => instance;

        /// <summary>
        /// Creates a new database table manager.
        /// </summary>
        /// <param name="definition">
        /// Database table definition.
        /// </param>
        /// <returns>
        /// Database table manager.
        /// </returns>
        public override DbTableManager Create(IDbDataTable definition)
		{
			DbConnection dbConnection = null;

			DataProvider provider = this.GetProvider(definition.ConnectionDefinition);
			bool closeConnection = false;

			// An open transaction-scope connection is reused so the table manager takes part in
			// that transaction instead of opening a second connection.
			dbConnection = TransactionScopeConnections.GetConnection(provider);

            if (dbConnection == null)
			{
				// With no ambient connection, a new closed connection is made and the manager is
				// told it owns it and must close it.
				dbConnection = provider.GetNewClosedConnection();
				closeConnection = true;
			}

            // The cast holds only when the provider hands out SqlConnection objects; any other
            // connection type throws InvalidCastException here.
            return new SqlDbTableManager(definition, (SqlConnection)dbConnection, closeConnection);
        }

		/// <summary>
		/// Gets a database provider.
		/// </summary>
		/// <param name="connectionDefinition">
		/// Connection definition.
		/// </param>
		/// <returns>
		/// Database provider.
		/// </returns>
		private DataProvider GetProvider(IDbConnectionDefinition connectionDefinition)
		{
			return DataProviderFactory.Create(connectionDefinition.Provider, connectionDefinition.ConnectionString);	
		}
	}
}
