/*
 * Checks the data provider layer: the factory picks a provider by its exact invariant name and
 * rejects bad settings, providers build typed commands and parameters, and the execute helpers run
 * them. A SQLite subclass of the provider base gives two tests a real database in a uniquely named
 * temporary file. Against that file the tests can watch reader disposal, data set filling and
 * transaction-scope connection sharing on live connections, and they delete the file in a finally
 * block. The SQL Server and ODBC tests only build and inspect commands, except the definition
 * provider test, which expects its query to fail at the SQL Server connection.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using Xunit;

namespace SelleZo.Tests
{
	public class DataProviderTests
	{
		/// <summary>
		/// The SQL Server tests only build and inspect commands over this string; none of them
		/// opens it.
		/// </summary>
		const string SqlConnectionString = "Data Source=nowhere;Initial Catalog=Sequence;Integrated Security=True";

		/// <summary>
		/// Runs the provider base on the in-process SQLite engine that Mono registers.
		/// </summary>
		sealed class SqliteDataProvider : DataProvider
		{
			/// <summary>
			/// The subclass adds nothing but the provider name, so every call in the SQLite tests
			/// runs the base class's own code.
			/// </summary>
			public SqliteDataProvider(string connectionString) : base("Mono.Data.Sqlite", connectionString) { }
		}

		[Fact]
		public void SqlProviderBuildsParameterisedStoredProcedureCommand()
		{
			DataProvider provider = DataProviderFactory.Create("System.Data.SqlClient", SqlConnectionString);

			// The four-argument overload takes a size before the value, as the size of 100 checked
			// below shows.
			DbCommand command = provider.CreateStoredProcCommand("spObs_GetUserInfoByUserId",
				provider.CreateInParameter("@userId", DbType.Int32, 42),
				provider.CreateInParameter("@domain", DbType.String, 100, null));
			// AddOutParameter is called on the command itself and appends after the two
			// in-parameters, which gives the order checked below.
			command.AddOutParameter("@status", DbType.Byte);

			var sqlCommand = Assert.IsType<SqlCommand>(command);
			Assert.Equal(CommandType.StoredProcedure, sqlCommand.CommandType);
			Assert.Equal("spObs_GetUserInfoByUserId", sqlCommand.CommandText);
			Assert.Equal(new[] { "@userId", "@domain", "@status" }, sqlCommand.Parameters.Cast<SqlParameter>().Select(p => p.ParameterName));
			Assert.Equal(42, sqlCommand.Parameters["@userId"].Value);
			// SqlParameter derives SqlDbType.Int from the DbType.Int32 given to the provider.
			Assert.Equal(SqlDbType.Int, sqlCommand.Parameters["@userId"].SqlDbType);
			// A C# null goes to the server as a database NULL, with the given size.
			Assert.Same(DBNull.Value, sqlCommand.Parameters["@domain"].Value);
			Assert.Equal(100, sqlCommand.Parameters["@domain"].Size);
			Assert.Equal(ParameterDirection.Output, sqlCommand.Parameters["@status"].Direction);
			// The SQL Server provider reports async support, while the ODBC provider in a later
			// test does not.
			Assert.True(provider.SupportsAsync);
		}

		[Fact]
		public void ProviderRunsCommandsAndClosesTheConnectionOfAReader()
		{
			// The Guid in "N" format gives each run its own file, so tests never share a database.
			string file = Path.Combine(Path.GetTempPath(), "sz-data-" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				var provider = new SqliteDataProvider("Data Source=" + file);
				provider.ExecuteNonQuery(CommandType.Text, "CREATE TABLE tblItems (fldId INTEGER, fldName TEXT)");
				provider.ExecuteNonQuery(CommandType.Text, "INSERT INTO tblItems VALUES (@id, @name)",
					provider.CreateInParameter("@id", DbType.Int32, 1), provider.CreateInParameter("@name", DbType.String, "first"));
				provider.ExecuteNonQuery(CommandType.Text, "INSERT INTO tblItems VALUES (@id, @name)",
					provider.CreateInParameter("@id", DbType.Int32, 2), provider.CreateInParameter("@name", DbType.String, null));

				// Convert.ToInt64 accepts whatever boxed integer type the scalar comes back as, so
				// the comparison with 2L holds.
				Assert.Equal(2L, Convert.ToInt64(provider.ExecuteScalar(CommandType.Text, "SELECT COUNT(*) FROM tblItems")));

				DbCommand command = provider.CreateSqlStringCommand("SELECT fldName FROM tblItems WHERE fldId = @id",
					new[] { provider.CreateInParameter("@id", DbType.Int32, 1) });
				DbConnection connection;
				// The connection is read inside the using block so that its state can still be
				// checked after the reader is disposed.
				using (IDataReader reader = provider.ExecuteReader(command))
				{
					connection = command.Connection;
					Assert.True(reader.Read());
					Assert.Equal("first", reader.GetString(0));
				}
				// Disposing the reader also closed the command's connection, so a caller of
				// ExecuteReader must dispose the reader to release it.
				Assert.Equal(ConnectionState.Closed, connection.State);

				DataSet dataSet = provider.ExecuteDataSet(CommandType.Text, "SELECT fldId, fldName FROM tblItems ORDER BY fldId");
				// DbDataAdapter.Fill names the first result table "Table" by default.
				DataTable table = dataSet.Tables["Table"];
				Assert.Equal(2, table.Rows.Count);
				// Ordered by fldId, the second row is id 2, which was inserted with a C# null and
				// comes back as DBNull.
				Assert.Same(DBNull.Value, table.Rows[1]["fldName"]);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void CommandsInATransactionScopeShareOneConnectionAndRollBackWithIt()
		{
			string file = Path.Combine(Path.GetTempPath(), "sz-data-" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				var provider = new SqliteDataProvider("Data Source=" + file);
				provider.ExecuteNonQuery(CommandType.Text, "CREATE TABLE tblItems (fldId INTEGER)");

				DbConnection shared;
				// The scope is never completed, so disposing it rolls back everything done inside.
				using (new TransactionScope())
				{
					DbCommand insert = provider.CreateSqlStringCommand("INSERT INTO tblItems VALUES (1)");
					DbCommand count = provider.CreateSqlStringCommand("SELECT COUNT(*) FROM tblItems");
					provider.ExecuteNonQuery(insert);
					Assert.Equal(1L, Convert.ToInt64(provider.ExecuteScalar(count)));
					// Both commands ended up on one connection object, which stays open between
					// the two calls while the scope lasts.
					shared = insert.Connection;
					Assert.Same(shared, count.Connection);
					Assert.Equal(ConnectionState.Open, shared.State);
				}

				// Not completed: the scope rolls the insert back and closes its connection.
				Assert.Equal(ConnectionState.Closed, shared.State);
				// The table survives because it was created before the scope; only the row
				// inserted inside it is gone.
				Assert.Equal(0L, Convert.ToInt64(provider.ExecuteScalar(CommandType.Text, "SELECT COUNT(*) FROM tblItems")));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void FactoryRejectsUnknownOrMissingProviderSettings()
		{
			// The names are matched exactly: another casing of a known name is unknown.
			Assert.Throws<ArgumentOutOfRangeException>(() => DataProviderFactory.Create("system.data.sqlclient", SqlConnectionString));
			// Assert.Throws matches the exact type: a missing connectionString setting gives
			// ArgumentNullException, while an empty one gives plain ArgumentException.
			Assert.Throws<ArgumentNullException>(() => DataProviderFactory.Create(new NameValueCollection { { "providerName", "System.Data.SqlClient" } }));
			Assert.Throws<ArgumentException>(() => DataProviderFactory.Create("System.Data.SqlClient", string.Empty));
		}

		[Fact]
		public void CommandHelpersRejectEmptyNamesAndAsyncCallsOnSynchronousProviders()
		{
			DataProvider odbc = DataProviderFactory.Create("System.Data.Odbc", "DSN=nowhere");

			Assert.Throws<ArgumentException>(() => odbc.CreateStoredProcCommand(string.Empty));
			Assert.Throws<ArgumentNullException>(() => odbc.CreateSqlStringCommand(null));
			Assert.False(odbc.SupportsAsync);
			// Begin calls on a provider without async support throw rather than run synchronously.
			Assert.Throws<NotSupportedException>(() => odbc.BeginExecuteScalar(CommandType.Text, "SELECT 1", null, null));
			Assert.Throws<NotSupportedException>(() => odbc.ExecuteXmlReader(odbc.CreateSqlStringCommand("SELECT 1")));
			// The extension method is called statically so that a null provider reaches its own
			// argument check.
			Assert.Throws<ArgumentNullException>(() => DataProviderExtensions.BeginExecuteNonQuery(null, CommandType.Text, "SELECT 1", null, null));
		}

		/// <summary>
		/// The definition provider reads through the entity model embedded in 033: every set the context queries is
		/// mapped to a table, and reading the definitions gets as far as the SQL Server connection.
		/// </summary>
		[Fact]
		public void DefinitionProviderReadsThroughTheEmbeddedModelUpToTheConnection()
		{
			// The two-second connect timeout keeps the expected failed connection short.
			const string connectionString = "Data Source=127.0.0.1,1;Initial Catalog=Sequence;User ID=sequence;Password=sequence;Connect Timeout=2";
			// Type.GetType throws if the type cannot be loaded, and Activator.CreateInstance with
			// true also accepts a non-public constructor.
			var provider = (IWorkflowDefinitionDataProvider)Activator.CreateInstance(
				Type.GetType("SelleZo.Sequence.Data.WorkflowDefinitionDataProvider, SelleZo.Sequence.Data", true), true);
			provider.Initialize(new NameValueCollection { { "providerName", "System.Data.SqlClient" }, { "connectionString", connectionString } });

			var workspace = new MetadataWorkspace(new[] { "res://*/" }, new[] { typeof(DataProviderFactory).Assembly });
			using (var context = new ObjectContext(new EntityConnection(workspace, new SqlConnection(connectionString))))
			{
				context.DefaultContainerName = "WorkflowEntities";
				foreach (var set in new[] { "SolutionTypes", "ActivityTypes", "FormFieldTypes", "WorkflowExtensionTypes", "GlobalWorkflowDefinitions", "Solutions",
					"WorkflowSpaces", "Workflows", "Activities", "Links", "Forms", "FormFields", "WorkflowDiagrams", "WorkflowDiagramElements" })
				{
					// ToTraceString produces the store SQL without executing it, so every set is
					// checked for a mapping to a dbo table whose name starts with tbl.
					Assert.Contains("FROM [dbo].[tbl", context.CreateQuery<int>("SELECT VALUE 1 FROM [" + set + "] AS x").ToTraceString());
				}
			}
			using (var definitions = provider.CreateContext())
			{
				// The model loads and the query is built; the failure comes only from the
				// connection, wrapped by the entity layer.
				var error = Assert.Throws<EntityException>(() => definitions.GetActivityTypes().ToList());
				Assert.IsType<SqlException>(error.InnerException);
			}
		}

		[Fact]
		public void SqlProviderRejectsCommandsOfOtherProviders()
		{
			DataProvider sql = DataProviderFactory.Create("System.Data.SqlClient", SqlConnectionString);
			DbCommand odbcCommand = DataProviderFactory.Create("System.Data.Odbc", "DSN=nowhere").CreateSqlStringCommand("SELECT 1");

			// The SQL provider refuses a command of another provider and reports it as a null
			// argument named command.
			var error = Assert.Throws<ArgumentNullException>(() => sql.ExecuteXmlReader(odbcCommand));
			Assert.Equal("command", error.ParamName);
		}
	}
}
