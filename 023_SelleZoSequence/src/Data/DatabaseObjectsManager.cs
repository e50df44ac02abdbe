/*
 * Works on the programmable objects of one database over a single connection that is created and
 * opened lazily. Creating an object runs each given script as its own non-query command. Existence
 * checks and procedure searches read the ADO.NET schema collections of the connection. Scripting,
 * listing objects and reading procedure parameters throw NotSupportedException unless a subclass
 * overrides them. Disposing releases the connection only when the manager owns it.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Creates and finds the programmable objects (procedures, views, functions, triggers) of one
	/// database through plain ADO.NET. Scripting existing objects needs a provider's own tools, so
	/// providers that can do it override the Script members.
	/// </summary>
	public abstract class DatabaseObjectsManager : IDisposable
	{
		private readonly IDbConnectionDefinition definition;
		private DbConnection connection;
		/// <summary>
		/// Defaults to true, so the two-argument constructor gives the manager ownership of the
		/// connection it receives or creates.
		/// </summary>
		private readonly bool disposeConnection = true;

		protected DatabaseObjectsManager(IDbConnectionDefinition definition, DbConnection connection)
		{
			this.definition = definition;
			// A null connection is allowed; Connection then creates one from the definition on
			// first use.
			this.connection = connection;
		}

		/// <summary>
		/// A connection the caller shares (an ambient transaction's) is passed with
		/// disposeConnection false and is left open when the manager is disposed.
		/// </summary>
		protected DatabaseObjectsManager(IDbConnectionDefinition definition, DbConnection connection, bool disposeConnection)
			: this(definition, connection)
		{
			this.disposeConnection = disposeConnection;
		}

		protected IDbConnectionDefinition Definition => definition;

		/// <summary>
		/// Whether disposing the manager disposes its connection.
		/// </summary>
		protected bool DisposeConnection => disposeConnection;

		protected DbConnection Connection
		{
			get
			{
				// The definition's provider name selects the DbProviderFactories factory, and the
				// definition's connection string is applied before the connection is opened.
				if (connection == null)
				{
					connection = DbProviderFactories.GetFactory(definition.Provider).CreateConnection();
					connection.ConnectionString = definition.ConnectionString;
				}
				// Every access opens the connection again if it is not Open, so callers never open
				// it themselves.
				if (connection.State != ConnectionState.Open)
					connection.Open();
				return connection;
			}
		}

		internal virtual DataTable GetDatabaseObjects() { throw new NotSupportedException(); }
		internal virtual StringCollection ScriptStoredProcedure(string storedProcedureName) { throw new NotSupportedException(); }
		internal virtual StringCollection ScriptTable(string tableName) { throw new NotSupportedException(); }
		internal virtual StringCollection ScriptUserDefinedFunction(string userDefinedFunctionName) { throw new NotSupportedException(); }
		internal virtual StringCollection ScriptView(string viewName) { throw new NotSupportedException(); }
		internal virtual StringCollection ScriptTrigger(string triggerName) { throw new NotSupportedException(); }
		internal virtual StringCollection ScriptTrigger(string tableName, string triggerName) { throw new NotSupportedException(); }
		internal virtual StringCollection ScriptIndex(string tableName, string indexName) { throw new NotSupportedException(); }

		internal virtual void CreateStoredProcedureFromScript(string[] scripts) { Execute(scripts); }
		internal virtual void CreateTableFromScript(string[] scripts) { Execute(scripts); }
		internal virtual void CreateUserDefinedFunctionFromScript(string[] scripts) { Execute(scripts); }
		internal virtual void CreateViewFromScript(string[] scripts) { Execute(scripts); }
		internal virtual void CreateXmlSchemaCollectionFromScript(string[] scripts) { Execute(scripts); }
		internal virtual void CreateTriggerFromScript(string[] scripts) { Execute(scripts); }
		internal virtual void CreateIndexFromScript(string[] scripts) { Execute(scripts); }
		internal virtual void CreateAssemblyFromScript(string[] scripts) { Execute(scripts); }

		internal virtual bool IsStoredProcedureExists(string storedProcedureName) { return HasObject("Procedures", "ROUTINE_NAME", storedProcedureName); }
		internal virtual bool IsTableExists(string tableName) { return HasObject("Tables", "TABLE_NAME", tableName); }
		/// <summary>
		/// User-defined functions are looked up in the same Procedures schema collection as stored
		/// procedures, by ROUTINE_NAME.
		/// </summary>
		internal virtual bool IsUserDefinedFuntionExists(string userDefinedFunctionName) { return HasObject("Procedures", "ROUTINE_NAME", userDefinedFunctionName); }
		internal virtual bool IsViewExists(string viewName) { return HasObject("Views", "TABLE_NAME", viewName); }

		/// <summary>
		/// Names of the stored procedures matching the text, sorted.
		/// </summary>
		internal virtual StringCollection GetStoredProceduresByName(string spName, SearchFilter filter)
		{
			var result = new StringCollection();
			// Rows without a string ROUTINE_NAME are dropped. The remaining names are filtered by
			// Matches and sorted with the default string comparer.
			foreach (string name in Connection.GetSchema("Procedures").Rows.Cast<DataRow>()
				.Select(r => r["ROUTINE_NAME"] as string)
				.Where(n => n != null && Matches(n, spName, filter)).OrderBy(n => n))
				result.Add(name);
			return result;
		}

		internal virtual DbParameterCollection GetStoredProcedureParameters(string spName) { throw new NotSupportedException(); }

		/// <summary>
		/// The scripts of the objects and of everything they depend on, dependencies first.
		/// </summary>
		internal virtual System.Collections.Generic.IEnumerable<SelleZo.Sequence.Utility.Pair<DatabaseObject, StringCollection>> ScriptDatabaseObjectsWithDependencies(System.Collections.Generic.IEnumerable<DatabaseObject> databaseObjects) { throw new NotSupportedException(); }

		protected void Execute(string[] scripts)
		{
			// Scripts run one at a time, in array order, each in its own command. An exception
			// stops the remaining scripts, and scripts that already ran are not undone here.
			foreach (string script in scripts)
			{
				using (DbCommand command = Connection.CreateCommand())
				{
					command.CommandText = script;
					command.ExecuteNonQuery();
				}
			}
		}

		private bool HasObject(string collection, string nameColumn, string name)
		{
			// Only the last dot-separated part is compared, with square brackets trimmed and case
			// ignored, so "dbo.[Orders]" matches a row named "Orders". Because the schema part is
			// dropped, a same-named object in any schema also counts.
			string bare = name.Split('.').Last().Trim('[', ']');
			return Connection.GetSchema(collection).Rows.Cast<DataRow>()
				.Any(r => string.Equals(r[nameColumn] as string, bare, StringComparison.OrdinalIgnoreCase));
		}

		private static bool Matches(string name, string text, SearchFilter filter)
		{
			// Every mode ignores case. Any filter value other than StartsWith, EndsWith or
			// Contains means an exact match.
			switch (filter)
			{
				case SearchFilter.StartsWith: return name.StartsWith(text, StringComparison.OrdinalIgnoreCase);
				case SearchFilter.EndsWith: return name.EndsWith(text, StringComparison.OrdinalIgnoreCase);
				case SearchFilter.Contains: return name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
				default: return string.Equals(name, text, StringComparison.OrdinalIgnoreCase);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The connection is disposed only when the manager owns it, but the field is cleared
		/// either way, so a later Connection access would create a new connection.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && connection != null)
			{
				if (disposeConnection)
					connection.Dispose();
				connection = null;
			}
		}
	}
}
