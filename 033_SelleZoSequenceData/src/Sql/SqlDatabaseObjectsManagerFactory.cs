/*
 * Creates the SQL Server database objects manager for a connection definition. Create first takes
 * the connection that TransactionScopeConnections holds for the definition's provider, or a new
 * closed connection when none is held. It then picks the implementation by server edition. A SQL
 * Azure server gets a manager type that is loaded by name from another assembly through
 * reflection, and any other server gets the SqlDatabaseObjectsManager of this namespace. The
 * edition is queried once per connection string and cached in a static dictionary shared by all
 * calls.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace SelleZo.Sequence.Data.Sql
{
	internal sealed class SqlDatabaseObjectsManagerFactory : DatabaseObjectsManagerFactory
	{
        internal new static DatabaseObjectsManagerFactory Instance { get { return instance; } }

		private static readonly DatabaseObjectsManagerFactory instance = new SqlDatabaseObjectsManagerFactory();

        /// <summary>
        /// Whether each server is SQL Azure, asked on the first Create call for its connection string.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> isSqlAzureByConnectionString = new ConcurrentDictionary<string, bool>();

        protected override DatabaseObjectsManager Create(IDbConnectionDefinition definition)
        {
            var dataProvider = this.GetDataProvider(definition);

            DbConnection connection = TransactionScopeConnections.GetConnection(dataProvider);

            bool connectionExternallyManaged = false;

            if (connection == null)
            {
                // The flag is true only when no connection was found in
                // TransactionScopeConnections and a fresh one is created here; it is passed
                // unchanged to whichever manager is built.
                connectionExternallyManaged = true;

                // The cast throws if the provider's connection is not a SqlConnection.
                connection = (SqlConnection)dataProvider.GetNewClosedConnection();
            }

            // The edition query runs only once per connection string, and it goes through the provider
            // rather than through the connection picked above.
            string editionKey = definition.ConnectionString ?? string.Empty;
            bool definitionIsSqlAzure;
            // Two concurrent first calls for the same connection string can both run the edition
            // query; the later write to the dictionary wins.
            if (!isSqlAzureByConnectionString.TryGetValue(editionKey, out definitionIsSqlAzure))
            {
                DbCommand command = dataProvider.CreateSqlStringCommand("SELECT SERVERPROPERTY('Edition')");

                string edition = dataProvider.ExecuteScalar(command).ToString();

                definitionIsSqlAzure = edition.Equals("SQL Azure", StringComparison.OrdinalIgnoreCase);
                isSqlAzureByConnectionString[editionKey] = definitionIsSqlAzure;
            }

            if (definitionIsSqlAzure)
            {
                // The target type must have a non-public constructor taking
                // IDbConnectionDefinition, SqlConnection and bool in that order. If the type can't
                // be loaded, Type.GetType returns null and the chained GetConstructor call throws.
                return (DatabaseObjectsManager)Type.GetType("SelleZo.Sequence.AzureServices.Data.Sql.SqlDatabaseObjectsManager, SelleZo.Sequence.AzureServices, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1").GetConstructor(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.CreateInstance | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(IDbConnectionDefinition), typeof(SqlConnection), typeof(bool) }, null).Invoke(new object[] { definition, (SqlConnection)connection, connectionExternallyManaged });
            }

            return new SqlDatabaseObjectsManager(definition, (SqlConnection)connection, connectionExternallyManaged);
        }

        private DataProvider GetDataProvider(IDbConnectionDefinition definition)
        {
            return DataProviderFactory.Create(definition.Provider, definition.ConnectionString);
        }
	}

}
