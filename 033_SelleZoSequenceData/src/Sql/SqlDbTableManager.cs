using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// Table manager for SQL Server. It works on the connection the factory hands it (the
	/// ambient transaction's, or one it owns and closes), and lets derived managers finish a new
	/// table through SMO (keys, constraints) in OnTableCreated.
	/// </summary>
	internal class SqlDbTableManager : DbTableManager
	{
		private readonly SqlConnection connection;
		private readonly bool closeConnection;

		internal SqlDbTableManager(IDbDataTable definition, SqlConnection connection, bool closeConnection)
			: base(definition)
		{
			this.connection = connection;
			this.closeConnection = closeConnection;
		}

		/// <summary>
		/// Works on the parent's table and connection; the parent keeps owning the connection.
		/// </summary>
		protected SqlDbTableManager(SqlDbTableManager parent)
			: this(parent.Definition, parent.connection, false)
		{
		}

		protected override DbConnection Connection
		{
			get
			{
				if (connection.State != ConnectionState.Open)
					connection.Open();
				return connection;
			}
		}

		public override void CreateTable(IPersistenceManager persistenceManager)
		{
			DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfTableStarted, Definition.FullName));
			try
			{
				base.CreateTable(persistenceManager);
				OnTableCreated(GetTable());
			}
			catch (Exception ex)
			{
				DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExCreationOfTableFailed, Definition.FullName), ex);
				throw;
			}
			DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfCreationOfTableCompleted, Definition.FullName));
		}

		public override void UpdateTable(IPersistenceManager persistenceManager)
		{
			DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfAlteringOfTableStarted, Definition.FullName));
			try
			{
				base.UpdateTable(persistenceManager);
			}
			catch (Exception ex)
			{
				DiagnosticUtility.Designtime.TraceException(string.Format(Rs.ExAlteringOfTableFailed, Definition.FullName), ex);
				throw;
			}
			DiagnosticUtility.Designtime.TraceInformation(string.Format(Rs.InfAlteringOfTableCompleted, Definition.FullName));
		}

		/// <summary>
		/// The table's script, as SMO writes it from the database's catalog.
		/// </summary>
		public override string[] GetTableScripts()
		{
			return GetTable().Script().Cast<string>().ToArray();
		}

		public override string[] GetIndexesScripts()
		{
			return GetTable().Indexes.Cast<Index>().SelectMany(index => index.Script(new ScriptingOptions()).Cast<string>()).ToArray();
		}

		public override string[] GetTriggersScripts()
		{
			return GetTable().Triggers.Cast<Trigger>().SelectMany(trigger => trigger.Script().Cast<string>()).ToArray();
		}

		/// <summary>
		/// Runs after the table has been created in the database.
		/// </summary>
		protected virtual void OnTableCreated(Table table)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && closeConnection)
				connection.Dispose();
			base.Dispose(disposing);
		}

		private Table GetTable()
		{
			var server = new Server(new ServerConnection((SqlConnection)Connection));
			return server.Databases[connection.Database].Tables[Definition.ObjectName, Definition.SchemaName];
		}
	}
}
