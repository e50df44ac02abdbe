/*
 * Reads schema metadata from one SQL Server database through SMO, turns its objects into T-SQL
 * scripts, and runs scripts back against the same connection. A Server object is built lazily and
 * tuned to bulk-load only a few properties per object type, and most lookups go through the
 * Database it exposes. Dependency scripting works differently: it walks references on a separate
 * connection and then scripts each node of the resulting list. Many SMO reads sit inside a
 * TransactionScope with Suppress so they stay out of any ambient transaction, while ExecuteBatch
 * joins or starts one at ReadCommitted. When the instance owns the connection, Dispose disconnects
 * and restores the init-field lists that were captured when the Server was first built.
 */
namespace SelleZo.Sequence.Data.Sql
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlClient;
	using System.Text;
	using System.Threading;
	using System.Transactions;
	using Microsoft.SqlServer.Management.Common;
	using Microsoft.SqlServer.Management.Sdk.Sfc;
	using Microsoft.SqlServer.Management.Smo;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Utility;
	using System.Collections.Specialized;
	using System.Reflection;
	using System.Linq;
	/// <summary>
	/// 
	/// 		DatabaseObjectsManager implementation for Microsoft SQL Server databases
	/// 		
	/// </summary>
	internal sealed class SqlDatabaseObjectsManager: DatabaseObjectsManager {

		/// <summary>
		/// Null until the Server property is first read, which creates it and adjusts its default
		/// init fields.
		/// </summary>
		private Server server;

		/// <summary>
		/// Filled on first read of the Database property, looked up by the connection's database
		/// name.
		/// </summary>
		private Database database;

		/// <summary>
		/// Wraps the ADO.NET connection passed to the constructor, and is shared by the lazily
		/// built Server and by ExecuteBatch.
		/// </summary>
		private Microsoft.SqlServer.Management.Common.ServerConnection serverConnection;

		/// <summary>
		/// Static, so it is shared by every instance and filled once by whichever instance first
		/// calls IsSystemObject, from that instance's database; keys compare through
		/// DatabaseObjectEqualityComparer.
		/// </summary>
		private static System.Collections.Generic.Dictionary<DatabaseObject, string> systemDatabaseObjects;

		/// <summary>
		/// Treated as not yet read while it equals Unknown; the property fills it on demand.
		/// </summary>
		private Microsoft.SqlServer.Management.Common.DatabaseEngineType databaseEngineType;

		/// <summary>
		/// This field and the eight below hold the server's init-field lists as they were before
		/// this class replaced them, so Dispose can put them back.
		/// </summary>
		private System.Collections.Specialized.StringCollection originalDatabaseProperties;

		private System.Collections.Specialized.StringCollection originalTableProperties;

		private System.Collections.Specialized.StringCollection originalViewProperties;

		private System.Collections.Specialized.StringCollection originalColumnProperties;

		private System.Collections.Specialized.StringCollection originalIndexProperties;

		private System.Collections.Specialized.StringCollection originalIndexedColumnProperties;

		private System.Collections.Specialized.StringCollection originalTriggerProperties;

		private System.Collections.Specialized.StringCollection originalStoredProcedureProperties;

		private System.Collections.Specialized.StringCollection originalUserDefinedFunctionProperties;

		/// <summary>
		/// 
		/// 			Default database object constructor
		/// 		
		/// </summary>
		/// <param name="definition">Database connection definition.</param>
		/// <param name="connection">ADO.Net database connection.</param>
		internal SqlDatabaseObjectsManager(IDbConnectionDefinition definition, System.Data.SqlClient.SqlConnection connection) : 
				this(definition, connection, true) {
		}

		/// <summary>
		/// Copied from the ServerConnection in the constructor; LoadSystemObjects uses it to pick
		/// the database before querying.
		/// </summary>
		private string databaseName = string.Empty;

		/// <summary>
		/// 
		/// 			Initializes a new instance of the SqlDatabaseObjectManager class
		/// 			and sets the member data.
		/// 			
		/// </summary>
		/// <param name="definition">Database connection definition.</param>
		/// <param name="connection">ADO.Net database connection.</param>
		/// <param name="disposeConnection">Specifies whether the connection will be closed when the provider is disposed.</param>
		internal SqlDatabaseObjectsManager(IDbConnectionDefinition definition, System.Data.SqlClient.SqlConnection connection, bool disposeConnection) : 
				base(definition, connection, disposeConnection) {
			this.serverConnection = new ServerConnection(connection);
			// An owning instance lets SMO disconnect a pooled connection after use; otherwise SMO
			// is told never to disconnect, which leaves the caller's connection as it found it.
			this.serverConnection.AutoDisconnectMode = (disposeConnection ? AutoDisconnectMode.DisconnectIfPooled : AutoDisconnectMode.NoAutoDisconnect);
			// Only raises the timeout, never lowers it: configured 600 against a current 300 gives
			// 600, while configured 30 against 300 keeps 300.
			if (ConfigUtil.GetDatabase().CommandTimeout > this.serverConnection.StatementTimeout) {
				this.serverConnection.StatementTimeout = ConfigUtil.GetDatabase().CommandTimeout;
			}
			this.databaseName = serverConnection.DatabaseName;
		}

		
		private Server Server {
			get {
				if (this.server == null) {
					// Suppress keeps SMO's metadata queries out of any ambient transaction the
					// caller may have open.
					using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
						this.server = new Server(this.serverConnection);

						// Captured before the SetDefaultInitFields calls below; reading them
						// afterwards would save the reduced lists, and Dispose would then restore
						// those.
						this.originalDatabaseProperties = this.server.GetDefaultInitFields(typeof(Database));
						this.originalTableProperties = this.server.GetDefaultInitFields(typeof(Table));
						this.originalViewProperties = this.server.GetDefaultInitFields(typeof(View));
						this.originalColumnProperties = this.server.GetDefaultInitFields(typeof(Column));
						this.originalIndexProperties = this.server.GetDefaultInitFields(typeof(Index));
						this.originalIndexedColumnProperties = this.server.GetDefaultInitFields(typeof(IndexedColumn));
						this.originalTriggerProperties = this.server.GetDefaultInitFields(typeof(Trigger));
						this.originalStoredProcedureProperties = this.server.GetDefaultInitFields(typeof(StoredProcedure));
						this.originalUserDefinedFunctionProperties = this.server.GetDefaultInitFields(typeof(UserDefinedFunction));

						// Limits which properties SMO fetches in bulk when it fills each
						// collection; for example, tables arrive with only Name and Schema, and
						// any other property is loaded on first access.
						this.server.SetDefaultInitFields(typeof(Database), new string[] {
						"Name", "Collation", "CompatibilityLevel"});
						this.server.SetDefaultInitFields(typeof(Table), new string[] {
						"Name", "Schema"});
						this.server.SetDefaultInitFields(typeof(View), new string[] {
						"Name", "Schema"});
						this.server.SetDefaultInitFields(typeof(Column), new string[] {
						"Name", "DataType", "Nullable", "Identity", "InPrimaryKey"});
						this.server.SetDefaultInitFields(typeof(Index), new string[] {
						"Name", "IndexType", "IndexKeyType", "IsClustered"});
						this.server.SetDefaultInitFields(typeof(IndexedColumn), new string[] {
						"Name"});
						this.server.SetDefaultInitFields(typeof(Trigger), new string[] {
						"Name"});
						this.server.SetDefaultInitFields(typeof(StoredProcedure), new string[] {
						"Name", "Schema"});
						this.server.SetDefaultInitFields(typeof(UserDefinedFunction), new string[] {
						"Name", "Schema"});
					}
				}
				return this.server;
			}
		}

		private Database Database {
			get {
				if (this.database == null) {
					using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
						// Reading Server here forces its creation and init-field setup before the
						// first database lookup.
						this.database = Server.Databases[this.serverConnection.DatabaseName];
					}
				}

				return this.database;
			}
		}

		private DatabaseEngineType DatabaseEngineType {
			get {
				// Reads the engine type once; if serverConnection is null, no read happens and
				// Unknown is returned.
				if ((((this.databaseEngineType == DatabaseEngineType.Unknown) && (this.serverConnection != null)))) {
					using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
						this.databaseEngineType = this.serverConnection.DatabaseEngineType;
					}
				}
				return this.databaseEngineType;
			}
		}

		/// <summary>
		/// The first call from any instance loads the static set, and later calls reuse it without
		/// querying again.
		/// </summary>
		private bool IsSystemObject(DatabaseObject databaseObject) {
			if ((SqlDatabaseObjectsManager.systemDatabaseObjects == null)) {
				this.LoadSystemObjects();
			}
			return SqlDatabaseObjectsManager.systemDatabaseObjects.ContainsKey(databaseObject);

		}

		private void LoadSystemObjects() {
			// Any ] is doubled so the name stays inside the bracketed identifier, e.g. a database
			// named a]b becomes USE [a]]b]; the USE makes the table be read from this connection's
			// database.
			string strCmdSrc = string.Format("USE [{0}]\nSELECT * FROM tblSystemDatabaseObjects", (this.databaseName ?? string.Empty).Replace("]", "]]"));

			// Assigned before rows are read, so if reading throws, later calls find the field
			// non-null and keep whatever rows were added.
			SqlDatabaseObjectsManager.systemDatabaseObjects = new Dictionary<DatabaseObject, string>(new DatabaseObjectEqualityComparer());
			using (var reader = this.serverConnection.ExecuteReader(strCmdSrc)) {
				while (reader.Read()) {
					DatabaseObject databaseObject = new DatabaseObject();
					databaseObject.Name = reader.Get<string>("fldName");
					// fldType is parsed case-insensitively; a value with no matching
					// DatabaseObjectType member makes Enum.Parse throw ArgumentException.
					databaseObject.DatabaseObjectType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), reader.Get<string>("fldType"), true);
					databaseObject.Schema = reader.Get<string>("fldSchema");
					// Indexer assignment means a row equal to an earlier one under the comparer
					// overwrites it instead of throwing.
					SqlDatabaseObjectsManager.systemDatabaseObjects[databaseObject] = databaseObject.Name;
				}
			}
		}

		internal override DataTable GetDatabaseObjects() {
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				// Returns a single DataTable with tables, views, stored procedures and
				// user-defined functions, read outside any ambient transaction.
				return Database.EnumObjects(
					DatabaseObjectTypes.Table |
					DatabaseObjectTypes.View |
					DatabaseObjectTypes.StoredProcedure |
					DatabaseObjectTypes.UserDefinedFunction
					);
			}
		}


		private DependencyCollection GetDatabaseDependencies(Server server, IEnumerable<DatabaseObject> databaseObjects) {
			// Each object's Urn string becomes an Urn; an empty sequence yields an empty array,
			// and the overload below then returns an empty collection.
			var urns = new Urn[databaseObjects.Count()];
			for (int i = 0; i < urns.Length; i++) {
				urns[i] = new Urn(databaseObjects.ElementAt(i).Urn);
			}
			return GetDatabaseDependencies(server, urns);
		}


		/// <summary>
		/// Walks dependencies on a new connection built from the definition's connection string
		/// with MARS switched off, not on serverConnection.
		/// </summary>
		private DependencyCollection GetDatabaseDependencies(Server server, Urn[] urns) {
			var dependencies = new DependencyCollection();
			var sqlConnectionBuilder = new SqlConnectionStringBuilder(this.Definition.ConnectionString);
			sqlConnectionBuilder.MultipleActiveResultSets = false;
			using (var conn = new SqlConnection(sqlConnectionBuilder.ConnectionString)) {
				ServerConnection serverConnection = null;
				try {
					serverConnection = new ServerConnection(conn);
					Server newServer = new Server(serverConnection);
					// With no URNs nothing is discovered, and the empty collection is returned.
					if (!(urns.Length == 0)) {
						DependencyWalker walker = new DependencyWalker(newServer);
						// The walker drops every URN for which the callback returns true, which
						// here means objects outside this database.
						walker.FilterCallbackFunction = new ScriptingFilter(FilterOutExternalDatabaseObjects);

						// true asks for parents, i.e. the objects the given URNs depend on, so the
						// walk gathers what must exist before them.
						DependencyTree dependencyTree = walker.DiscoverDependencies(urns, true);
						// Flattens the tree into a list, and ScriptSqlDbObject scripts its nodes
						// in exactly that order.
						dependencies.AddRange(walker.WalkDependencies(dependencyTree));
					}
				}
				finally {
					// Disconnects even when discovery throws; the using block then disposes the
					// SqlConnection.
					serverConnection.Disconnect();
				}
			}
			return dependencies;
		}

		/// <summary>
		/// Builds a DependencyTree without DependencyWalker by using reflection on SMO's non-public
		/// members: the Server's ExecutionManager supplies dependency chains through
		/// GetDependencies, and DependencyTree's non-public constructor takes the URNs, chains,
		/// parents flag and Server. It relies on those member names existing in the loaded SMO
		/// assembly.
		/// </summary>
		private DependencyTree DiscoverDependencies(Urn[] urns, bool parents) {


			var request = new DependencyRequest {
				Urns = urns,
				ParentDependencies = parents
			};

			var serverType = typeof(Server);

			// Resolves the type by its full name, qualified with the assembly that holds Server.
			var executionManagerType = Type.GetType("Microsoft.SqlServer.Management.Smo.ExecutionManager, " + serverType.Assembly);
			var dependencyTreeType = typeof(DependencyTree);
			var executionManager = serverType.GetProperty("ExecutionManager", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty).GetValue(this.Server, null);

			var chains = (DependencyChainCollection)executionManagerType.GetMethod("GetDependencies", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod).Invoke(executionManager, new object[] { request });
			DependencyTree dependencyTree;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				dependencyTree = (DependencyTree)Activator.CreateInstance(dependencyTreeType, BindingFlags.NonPublic | BindingFlags.CreateInstance | BindingFlags.Instance, null, new object[] { urns, chains, parents, this.Server }, Thread.CurrentThread.CurrentCulture);
			}

			return dependencyTree;
		}

		/// <summary>
		/// For Azure SQL Database engines only, this creates an ExecutionManager over this
		/// instance's serverConnection and writes it into the given Server's private
		/// m_ExecutionManager field, then sets its Parent back to that Server, so the Server issues
		/// its queries through that connection. For any other engine the Server is left untouched.
		/// </summary>
		private void SetExecutionManager(Server server) {
			if (serverConnection.DatabaseEngineType == DatabaseEngineType.SqlAzureDatabase) {

				var serverType = typeof(Server);

				var executionManagerType = Type.GetType("Microsoft.SqlServer.Management.Smo.ExecutionManager, " + serverType.Assembly);
				var executionManager = Activator.CreateInstance(executionManagerType, BindingFlags.NonPublic | BindingFlags.CreateInstance | BindingFlags.Instance, null, new object[] { serverConnection }, Thread.CurrentThread.CurrentCulture);

				serverType.GetField("m_ExecutionManager", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField).SetValue(server, executionManager);
				executionManagerType.GetProperty("Parent", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.SetProperty).SetValue(executionManager, server, null);
			}
		}
		private bool FilterOutExternalDatabaseObjects(Urn urn) {
			Database database = this.Database;
			// True means the URN is excluded: it does not start with this database's URN. The
			// prefix test ignores case unless the database is case-sensitive, so objects in
			// another database fail the prefix test and are filtered out.
			return !urn.Value.StartsWith(database.Urn.Value, !database.CaseSensitive, null);
		}

		internal override IEnumerable<Pair<DatabaseObject, StringCollection>> ScriptDatabaseObjectsWithDependencies(IEnumerable<DatabaseObject> databaseObjects) {
			// Walks dependencies for the given objects, then scripts every node in the walk, which
			// covers the inputs and what they depend on.
			var dependencyCollection = GetDatabaseDependencies(this.Server, databaseObjects);
			return ScriptSqlDbObject(Server, dependencyCollection);
		}

		private IEnumerable<Pair<DatabaseObject, StringCollection>> ScriptSqlDbObject(Server server, DependencyCollection dc) {
			var scriptResult = new List<Pair<DatabaseObject, StringCollection>>();
			var scripter = new Scripter(server);
			// Default is applied first, so the explicit settings after it take effect on top of
			// it.
			scripter.Options.Default = true;
			scripter.Options.Encoding = Encoding.UTF8;
			scripter.Options.ClusteredIndexes = true;
			scripter.Options.Indexes = true;
			scripter.Options.Triggers = true;
			scripter.Options.XmlIndexes = true;
			// Off because the dependency list already holds each related object as its own node;
			// turning it on would script them again.
			scripter.Options.WithDependencies = false;
			scripter.Options.TargetServerVersion = SqlServerVersion.Version110;
			foreach (DependencyCollectionNode dependencyCollectionNode in dc) {
				DatabaseObject databaseObject = new DatabaseObject();
				databaseObject.Name = dependencyCollectionNode.Urn.GetAttribute("Name");
				// Empty rather than null for URN types that carry no Schema attribute.
				databaseObject.Schema = dependencyCollectionNode.Urn.GetAttribute("Schema") ?? string.Empty;
				try {
					// The URN type is parsed case-insensitively; a type with no DatabaseObjectType
					// member throws ArgumentException, which the outer catch logs and rethrows,
					// ending the whole run.
					databaseObject.DatabaseObjectType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), dependencyCollectionNode.Urn.Type, true);
					databaseObject.Urn = dependencyCollectionNode.Urn.Value;
					// Objects listed in tblSystemDatabaseObjects, and every SqlAssembly node, are
					// traced as skipped and add no entry to the result.
					if ((!(IsSystemObject(databaseObject)))
								&& (databaseObject.DatabaseObjectType != DatabaseObjectType.SqlAssembly)) {

						DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForDatabaseObjectStarted, databaseObject.DatabaseObjectType, databaseObject.Schema, databaseObject.Name));
						try {
							Pair<DatabaseObject, StringCollection> result = new Pair<DatabaseObject, StringCollection>(
								databaseObject, new System.Collections.Specialized.StringCollection());
							// Every type except Table and XmlSchemaCollection first gets a guarded
							// DROP script, so its entry reads drop-then-create; tables and XML
							// schema collections get only the create script.
							if ((!(dependencyCollectionNode.Urn.Type == "Table"))
										&& (!(dependencyCollectionNode.Urn.Type == "XmlSchemaCollection"))) {
								scripter.Options.IncludeIfNotExists = true;
								scripter.Options.ScriptDrops = true;
								scripter.Options.Statistics = false;
								result.Second.AddRange(scripter.Script(new Urn[] {
								dependencyCollectionNode.Urn}).ToArray());
							}
							// Reset for every node because the drop branch changes these same
							// options on the shared scripter; NoCollation leaves column collations
							// out of the create script.
							scripter.Options.IncludeIfNotExists = true;
							scripter.Options.ScriptDrops = false;
							scripter.Options.Statistics = true;
							scripter.Options.NoCollation = true;
							result.Second.AddRange(scripter.Script(new Urn[] {
							dependencyCollectionNode.Urn}).ToArray());
							// An entry is added only after both script calls succeed; any failure
							// is traced and rethrown, and the results collected so far are lost
							// with it.
							scriptResult.Add(result);
							DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForDatabaseObjectCompleted, databaseObject.DatabaseObjectType, databaseObject.Schema, databaseObject.Name));
						}
						catch (Exception ex) {
							DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForDatabaseObjectFailed, databaseObject.DatabaseObjectType, databaseObject.Schema, databaseObject.Name), ex);
							throw ex;
						}
					}
					else {
						DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForDatabaseObjectSkipped, databaseObject.DatabaseObjectType, databaseObject.Schema, databaseObject.Name));
					}
				}
				catch (ArgumentException ae) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExDatabaseUrnTypeNotSupported, databaseObject.Schema, databaseObject.Name, dependencyCollectionNode.Urn.Type), ae);
					throw ae;
				}
			}

			return scriptResult;
		}

		/// <summary>
		/// Accepts a plain or dotted, bracketed or bare name, and returns the drop script followed
		/// by the create script.
		/// </summary>
		internal override StringCollection ScriptStoredProcedure(string storedProcedureName) {
			StringCollection script = new System.Collections.Specialized.StringCollection();

			ScriptingOptions scriptingOptions = new ScriptingOptions();
			scriptingOptions.Encoding = Encoding.UTF8;
			scriptingOptions.IncludeIfNotExists = true;
			scriptingOptions.ScriptDrops = true;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForStoredProcedureStarted, storedProcedureName));
				try {
					StoredProcedure spObject = null;
					if (!storedProcedureName.Contains(".")) {
						// Without a dot, brackets at either end are trimmed and the procedure is
						// looked up by name alone.
						spObject = this.Database.StoredProcedures[storedProcedureName.Trim(new char[] { '[', ']' })];
					}
					else {
						// With dots, the last two parts become schema and name, so any leading
						// database part is ignored: [db].[dbo].[GetX] splits into three parts and
						// gives schema dbo and name GetX.
						string[] splitedNameBuffer = storedProcedureName.Split('.');
						string spSchema = splitedNameBuffer[splitedNameBuffer.Length - 2].Trim(new char[] { '[', ']' });
						storedProcedureName = splitedNameBuffer[splitedNameBuffer.Length - 1].Trim(new char[] { '[', ']' });
						spObject = this.Database.StoredProcedures[storedProcedureName, spSchema];
					}
					// The first call scripts a guarded DROP; after ScriptDrops is cleared, the
					// second scripts the CREATE and appends it after the drop.
					script = spObject.Script(scriptingOptions);
					scriptingOptions.ScriptDrops = false;
					script.AddRange(spObject.Script(scriptingOptions));
					// storedProcedureName was reassigned above, so for dotted input this trace
					// shows only the bare name.
					DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForStoredProcedureCompleted, storedProcedureName));
				}
				catch (Exception ex) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForStoredProcedureFailed, storedProcedureName), ex);
					throw ex;
				}
			}
			return script;
		}

		/// <summary>
		/// Unlike the other Script methods, this returns only a create script with no drop, and
		/// passes the name straight to the Tables indexer with no schema splitting.
		/// </summary>
		internal override StringCollection ScriptTable(string tableName) {
			StringCollection script = new System.Collections.Specialized.StringCollection();

			ScriptingOptions scriptingOptions = new ScriptingOptions();
			scriptingOptions.IncludeIfNotExists = true;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForTableStarted, tableName));
				try {
					script = this.Database.Tables[tableName].Script(scriptingOptions);
					DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForTableCompleted, tableName));
				}
				catch (Exception ex) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForTableFailed, tableName), ex);
					throw ex;
				}
			}

			return script;
		}

		/// <summary>
		/// Same drop-then-create order as ScriptStoredProcedure, but the name is used exactly as
		/// given, with no schema parsing or bracket trimming; ScriptView and the trigger and index
		/// methods follow the same pattern.
		/// </summary>
		internal override StringCollection ScriptUserDefinedFunction(string userDefinedFunctionName) {
			StringCollection script = new System.Collections.Specialized.StringCollection();

			ScriptingOptions scriptingOptions = new ScriptingOptions();
			scriptingOptions.IncludeIfNotExists = true;
			scriptingOptions.ScriptDrops = true;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForFunctionStarted, userDefinedFunctionName));
				try {
					UserDefinedFunction udfObject = this.Database.UserDefinedFunctions[userDefinedFunctionName];
					script = udfObject.Script(scriptingOptions);
					scriptingOptions.ScriptDrops = false;
					script.AddRange(udfObject.Script(scriptingOptions));
					DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForFunctionCompleted, userDefinedFunctionName));
				}
				catch (Exception ex) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForFunctionFailed, userDefinedFunctionName), ex);
					throw ex;
				}
			}
			return script;
		}

		internal override StringCollection ScriptView(string viewName) {
			StringCollection script = new System.Collections.Specialized.StringCollection();

			ScriptingOptions scriptingOptions = new ScriptingOptions();
			scriptingOptions.IncludeIfNotExists = true;
			scriptingOptions.ScriptDrops = true;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForViewStarted, viewName));
				try {
					View viewObject = this.Database.Views[viewName];
					script = viewObject.Script(scriptingOptions);
					scriptingOptions.ScriptDrops = false;
					script.AddRange(viewObject.Script(scriptingOptions));
					DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForViewCompleted, viewName));
				}
				catch (Exception ex) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForViewFailed, viewName), ex);
					throw ex;
				}
			}
			return script;
		}

		/// <summary>
		/// Looks in the database-level Triggers collection; a trigger that belongs to a table is
		/// reached through the overload that also takes the table name.
		/// </summary>
		internal override StringCollection ScriptTrigger(string triggerName) {
			StringCollection script = new System.Collections.Specialized.StringCollection();

			ScriptingOptions scriptingOptions = new ScriptingOptions();
			scriptingOptions.IncludeIfNotExists = true;
			scriptingOptions.ScriptDrops = true;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForTriggerStarted, triggerName));
				try {

					var triggerObject = this.Database.Triggers[triggerName];
					script = triggerObject.Script(scriptingOptions);
					scriptingOptions.ScriptDrops = false;
					script.AddRange(triggerObject.Script(scriptingOptions));
					DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForTriggerCompleted, triggerName));
				}
				catch (Exception ex) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForTriggerFailed, triggerName), ex);
					throw ex;
				}
			}
			return script;
		}

		internal override StringCollection ScriptTrigger(string tableName, string triggerName) {
			StringCollection script = new System.Collections.Specialized.StringCollection();

			ScriptingOptions scriptingOptions = new ScriptingOptions();
			scriptingOptions.IncludeIfNotExists = true;
			scriptingOptions.ScriptDrops = true;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForTriggerStarted, triggerName));
				try {
					// The trigger is found under the named table's own Triggers collection.
					Trigger triggerObject = this.Database.Tables[tableName].Triggers[triggerName];
					script = triggerObject.Script(scriptingOptions);
					scriptingOptions.ScriptDrops = false;
					script.AddRange(triggerObject.Script(scriptingOptions));
					DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForTriggerCompleted, triggerName));
				}
				catch (Exception ex) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForTriggerFailed, triggerName), ex);
					throw ex;
				}
			}
			return script;
		}

		internal override StringCollection ScriptIndex(string tableName, string indexName) {
			StringCollection script = new System.Collections.Specialized.StringCollection();

			ScriptingOptions scriptingOptions = new ScriptingOptions();
			scriptingOptions.IncludeIfNotExists = true;
			scriptingOptions.ScriptDrops = true;
			using (var ts = new TransactionScope(TransactionScopeOption.Suppress)) {
				DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForIndexStarted, indexName));
				try {
					// The index is found under the named table, then scripted as drop followed by
					// create.
					Index indexObject = this.Database.Tables[tableName].Indexes[indexName];
					script = indexObject.Script(scriptingOptions);
					scriptingOptions.ScriptDrops = false;
					script.AddRange(indexObject.Script(scriptingOptions));
					DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfScriptForIndexCompleted, indexName));
				}
				catch (Exception ex) {
					DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfScriptForIndexFailed, indexName), ex);
					throw ex;
				}
			}
			return script;
		}

		/// <summary>
		/// Every Create...FromScript method has this same shape: trace the start, run the scripts
		/// through ExecuteBatch, trace completion, or trace the exception and rethrow it. The
		/// object type only picks which trace messages are used.
		/// </summary>
		internal override void CreateStoredProcedureFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfStoredProcedureScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfStoredProcedureScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfStoredProcedureScriptFailed, ex);
				throw ex;
			}
		}

		internal override void CreateTableFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfTableScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfTableScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfTableScriptFailed, ex);
				throw ex;
			}
		}

		internal override void CreateUserDefinedFunctionFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfFuntionScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfFunctionScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfFunctionScriptFailed, ex);
				throw ex;
			}
		}

		internal override void CreateViewFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfViewScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfViewScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfViewScriptFailed, ex);
				throw ex;
			}
		}

		internal override void CreateXmlSchemaCollectionFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfXmlSchemaCollectionScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfXmlSchemaCollectionScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfXmlSchemaCollectionScriptFailed, ex);
				throw ex;
			}
		}

		internal override void CreateTriggerFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfTriggerScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfTriggerScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfTriggerScriptFailed, ex);
				throw ex;
			}
		}

		internal override void CreateIndexFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfIndexScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfIndexScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfIndexScriptFailed, ex);
				throw ex;
			}
		}

		internal override void CreateAssemblyFromScript(string[] scripts) {
			DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfAssemblyScriptStarted);
			try {
				ExecuteBatch(scripts);
				DiagnosticUtility.Designtime.TraceInformation(Rs.InfExecutionOfAssemblyScriptCompleted);
			}
			catch (Exception ex) {
				DiagnosticUtility.Designtime.TraceException(Rs.ExExecutionOfAssemblyScriptFailed, ex);
				throw ex;
			}
		}

		private void ExecuteBatch(string[] scripts) {
			// Copies the array into the StringCollection that SMO's ExecuteNonQuery takes; an
			// empty array gives an empty collection.
			var scriptCollection = new StringCollection();
			foreach (var script in scripts) {
				scriptCollection.Add(script);
			}
			var txOpts = new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
			// Required joins an ambient transaction if there is one and otherwise starts a new one
			// at ReadCommitted; if an exception escapes before Complete, the scope rolls back.
			using (var ts = new TransactionScope(TransactionScopeOption.Required, txOpts)) {
				// ContinueOnError tells SMO to go on with the remaining batches when one of them
				// fails.
				serverConnection.ExecuteNonQuery(scriptCollection, Microsoft.SqlServer.Management.Common.ExecutionTypes.ContinueOnError);
				ts.Complete();
			}
		}

		internal override bool IsStoredProcedureExists(string storedProcedureName) {
			bool isStoredProcedureExists;
			if (!storedProcedureName.Contains(".")) {
				// Without a dot the name is checked exactly as given, brackets included, unlike
				// ScriptStoredProcedure, which trims them here.
				isStoredProcedureExists = this.Database.StoredProcedures.Contains(storedProcedureName);
			}
			else {
				// Dotted names are split the same way as in ScriptStoredProcedure: the last two
				// parts become schema and name, with brackets trimmed.
				string[] splitedNameBuffer = storedProcedureName.Split('.');
				string spSchema = splitedNameBuffer[splitedNameBuffer.Length - 2].Trim(new char[] { '[', ']' });
				storedProcedureName = splitedNameBuffer[splitedNameBuffer.Length - 1].Trim(new char[] { '[', ']' });
				isStoredProcedureExists = this.Database.StoredProcedures.Contains(storedProcedureName, spSchema);
			}
			return isStoredProcedureExists;
		}

		internal override bool IsTableExists(string tableName) {
			// The table, function and view checks below all match on the bare name as given, with
			// no schema parsing.
			return this.Database.Tables.Contains(tableName);
		}

		internal override bool IsUserDefinedFuntionExists(string userDefinedFunctionName) {
			return this.Database.UserDefinedFunctions.Contains(userDefinedFunctionName);
		}

		internal override bool IsViewExists(string viewName) {
			return this.Database.Views.Contains(viewName);
		}

		protected override void Dispose(bool disposing) {
			try {
				if (disposing) {
					// Cleanup runs only when disposing and only when this instance owns the
					// connection.
					if (DisposeConnection) {
						// Reading this.Server builds the Server if it was never used, so the
						// original lists are captured before the restore below uses them.
						if ((this.Server != null)) {
							if ((this.Server.ConnectionContext != null)) {
								if ((this.Server.ConnectionContext.IsOpen == true)) {
									this.Server.ConnectionContext.Disconnect();
								}
							}

							//Restore Init fields collections.
							server.SetDefaultInitFields(typeof(Database), this.originalDatabaseProperties);
							server.SetDefaultInitFields(typeof(Table), this.originalTableProperties);
							server.SetDefaultInitFields(typeof(View), this.originalViewProperties);
							server.SetDefaultInitFields(typeof(Column), this.originalColumnProperties);
							server.SetDefaultInitFields(typeof(Index), this.originalIndexProperties);
							server.SetDefaultInitFields(typeof(IndexedColumn), this.originalIndexedColumnProperties);
							server.SetDefaultInitFields(typeof(Trigger), this.originalTriggerProperties);
							server.SetDefaultInitFields(typeof(StoredProcedure), this.originalStoredProcedureProperties);
							server.SetDefaultInitFields(typeof(UserDefinedFunction), this.originalUserDefinedFunctionProperties);
						}
					}
				}
			}
			finally {
				// The base Dispose runs even if disconnecting or restoring the init fields throws.
				base.Dispose(disposing);
			}
		}

		internal override System.Collections.Specialized.StringCollection GetStoredProceduresByName(string spName, SearchFilter filter) {
			// Returns [schema].[name] strings for stored procedures (type P) whose name matches
			// the LIKE pattern, sorted by schema and then name; it uses its own SqlDataProvider on
			// the definition's connection string rather than serverConnection.
			string sql = @"SELECT	N'[' + sch.[name] + N'].[' + obj.[name] + N']' AS [name]
FROM	sys.objects obj
		INNER JOIN
		sys.schemas sch
		ON obj.[schema_id] = sch.[schema_id]
WHERE	obj.[type] = N'P' AND obj.[name] LIKE @spName
ORDER	BY sch.[name], obj.[name]";
			var dp = new SqlDataProvider(this.Definition.ConnectionString);
			DbCommand cmd = dp.CreateCommandByCommandType(CommandType.Text, sql);
			cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
			// EndsWith puts % in front and StartsWith puts % after, so for spName Get, StartsWith
			// gives Get%, EndsWith %Get and Contains %Get%; any other filter leaves the pattern as
			// given.
			cmd.AddInParameter("spName", DbType.String, (filter == SearchFilter.Contains || filter == SearchFilter.EndsWith ? "%" : string.Empty) + spName + (filter == SearchFilter.Contains || filter == SearchFilter.StartsWith ? "%" : string.Empty));

			StringCollection spNames = new StringCollection();
			// CloseConnection makes the provider's connection close when the reader is disposed.
			using (IDataReader rdr = dp.ExecuteReader(cmd, CommandBehavior.CloseConnection)) {
				while (rdr.Read()) {
					string sp = rdr.Get<string>("name");
					spNames.Add(sp);
				}
			}

			return spNames;
		}

		/// <summary>
		/// Returns the named procedure's parameters; for an empty name, or any failure, it returns
		/// an empty collection instead.
		/// </summary>
		internal override DbParameterCollection GetStoredProcedureParameters(string spName) {
			DbCommand command = null;
			var dp = new SqlDataProvider(this.Definition.ConnectionString);
			try {
				using (DbConnection connection = dp.GetNewOpenConnection()) {
					if (!string.IsNullOrEmpty(spName)) {
						command = dp.CreateCommandByCommandType(CommandType.StoredProcedure, spName);
						command.Connection = connection;
						// Asks the server for the procedure's parameters over the freshly opened
						// connection, then removes the return-value entry so only declared
						// parameters remain.
						SqlCommandBuilder.DeriveParameters((SqlCommand)command);
						command.Parameters.RemoveAt("@return_value");
					}
					else {
						// A null or empty name gives a command with no parameters.
						command = new SqlCommand("");
					}
				}
			}
			catch (Exception ex) {
				// The failure is traced to the host and swallowed, and an empty parameter
				// collection is returned in place of an exception.
				command = new SqlCommand("");
				DiagnosticUtility.Host.TraceException(ex.Message, ex);
			}
			// The collection is returned after the using block has already closed the connection
			// it was derived on.
			return command.Parameters;
		}
	}
}
