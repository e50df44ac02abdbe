/*
 * Represents one named database connection (id, name, provider invariant name and connection
 * string) and loads these definitions from a system data table that SystemDataManager returns for
 * TableDataSourceGuid. Callers look one up by name or by id, or list them all ordered by name; the
 * two single lookups decrypt the stored connection string before building the instance. A separate
 * default connection is built from the configured database settings on first request and then
 * cached in a static field. Fields are set only in the constructors and exposed through read-only
 * properties, so an instance does not change after it is built.
 */
#region Using Directives
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Transactions;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.MessageManager.Configuration;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Processes.Configuration;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Runtime.Configuration;
using SelleZo.Sequence.Security;

#endregion

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// The DataBinding column names on the properties match the columns that the static loaders
	/// read from each row.
	/// </summary>
	[Serializable]
	public sealed class DbConnectionDefinition : IDbConnectionDefinition, ISystemDefinitionObject
	{
		#region Static members
		/// <summary>
		/// Cache for GetDefaultConnection: null until the first call, then shared by every caller
		/// in the process.
		/// </summary>
		private static DbConnectionDefinition defaultConnnectionDefinition;
		/// <summary>
		/// Key passed to SystemDataManager.GetDataTable to fetch the table that holds the
		/// connection rows.
		/// </summary>
		public static readonly Guid TableDataSourceGuid = new Guid("07E42A1C-8CD2-4339-8CAF-5B86EEFA94C9");
		/// <summary>
		/// The id and name given only to the instance that GetDefaultConnection builds.
		/// </summary>
		public static readonly Guid DefaultConnectionId = Guid.Empty;
		public static readonly string DefaultConnectionName = "(default database)";
		#endregion
		#region Members
		private Guid id;
		private string provider;
		private string connectionString;
		private string name;
		#endregion

		#region Constructor(s)
		public DbConnectionDefinition(string name, string provider, string connectionString)
		{
			// A new definition gets a fresh id; the other constructor keeps an id read back from
			// storage.
			id = Guid.NewGuid();
			this.name = name;
			this.provider = provider;
			this.connectionString = connectionString;
		}

		public DbConnectionDefinition(Guid id, string name, string provider, string connectionString)
		{
			this.id = id;
			this.name = name;
			this.provider = provider;
			this.connectionString = connectionString;
		}
		#endregion

		#region IDbConnectionDefinition Members

		/// <summary>
		/// Gets the connection identifier.
		/// </summary>
		/// <value>The connection identifier.</value>
		[DataBinding("fldGuid")]
		public Guid Id
		{
			get { return this.id; }
		}

		/// <summary>
		/// Gets the provider of the connection.
		/// </summary>
		/// <value>The provider.</value>
		[DataBinding("fldProvider")]
		public string Provider
		{
			get { return this.provider; }
		}

		/// <summary>
		/// Gets the connection string of the connection.
		/// </summary>
		/// <value>The connection string.</value>
		[DataBinding("fldConnectionString", encrypt: true)]
		public string ConnectionString
		{
			get { return (this.connectionString); }
		}

		/// <summary>
		/// Gets the name of the connection.
		/// </summary>
		/// <value>The name.</value>
		[DataBinding("fldName")]
		public string Name
		{
			get { return this.name; }
		}

		#endregion

		#region IDbConnectionDefinition Members
		/// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
		public override String ToString()
		{
			return (string.Format("{0}, {1}, {2}", GetType(), Provider, ConnectionString));
		}

		#endregion

		#region IDbConnectionDefinition Members
		private bool IsValidProvider(string provider)
		{
			// Matches provider against the InvariantName column of the registered provider
			// factories with an ordinal, case-sensitive comparison.
			DataTable dataTable = DbProviderFactories.GetFactoryClasses();
			return ((from r in dataTable.AsEnumerable()
					 where r.Field<String>("InvariantName") == provider
					 select r).Count() > 0);
		}

		/// <summary>
		/// Returns null when the table is null or empty or no row matches; the name match ignores
		/// case, so "Reports" finds a row named "REPORTS", and with duplicate names the first row
		/// wins.
		/// </summary>
		public static DbConnectionDefinition GetConnection(SystemDataManager dataManager, string connectionName)
		{
			Guard.ArgumentNotNull("dataManager", dataManager);
			DbConnectionDefinition result = null;
			DataTable connectionDefinitionTable = GetDbConnectionDefinitionDataTable(dataManager);
			if (connectionDefinitionTable != null && connectionDefinitionTable.Rows.Count > 0)
			{
				var connectionDataRow = connectionDefinitionTable.AsEnumerable().FirstOrDefault(dr => string.Compare(dr.Field<string>("fldName"), connectionName, true) == 0);
				if (connectionDataRow != null)
				{
					// The stored column holds the encrypted string, so it goes through
					// Cryptography.Decrypt before the instance is built.
					result = new DbConnectionDefinition(connectionDataRow.Field<Guid>("fldGuid"), connectionDataRow.Field<String>("fldName"), connectionDataRow.Field<String>("fldProvider"), Cryptography.Decrypt(connectionDataRow.Field<String>("fldConnectionString")));
				}
			}
			return result;
		}

		/// <summary>
		/// Same as the name lookup but matches fldGuid by exact Guid equality; null when nothing
		/// matches.
		/// </summary>
		public static DbConnectionDefinition GetConnection(SystemDataManager dataManager, Guid connectionId)
		{
			Guard.ArgumentNotNull("dataManager", dataManager);
			DbConnectionDefinition result = null;
			DataTable connectionDefinitionTable = GetDbConnectionDefinitionDataTable(dataManager);
			if (connectionDefinitionTable != null && connectionDefinitionTable.Rows.Count > 0)
			{
				var connectionDataRow = connectionDefinitionTable.AsEnumerable().FirstOrDefault(dr => (dr.Field<Guid>("fldGuid") == connectionId));
				if (connectionDataRow != null)
				{
					result = new DbConnectionDefinition(connectionDataRow.Field<Guid>("fldGuid"), connectionDataRow.Field<String>("fldName"), connectionDataRow.Field<string>("fldProvider"), Cryptography.Decrypt(connectionDataRow.Field<String>("fldConnectionString")));
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when no table comes back and an empty list when the table has no rows; rows
		/// are ordered by fldName with the default string comparer, and fldConnectionString is
		/// passed on exactly as stored.
		/// </summary>
		internal static IEnumerable<DbConnectionDefinition> GetConnections(SystemDataManager dataManager)
		{
			Guard.ArgumentNotNull("dataManager", dataManager);
			var connectionDefinitionTable = GetDbConnectionDefinitionDataTable(dataManager);
			IList<DbConnectionDefinition> connectionDefinitions = null;
			if (connectionDefinitionTable != null)
			{
				connectionDefinitions = new List<DbConnectionDefinition>();
				foreach (var connectionDataRow in connectionDefinitionTable.AsEnumerable().OrderBy(r => r.Field<string>("fldName")))
				{
					var connection = new DbConnectionDefinition(connectionDataRow.Field<Guid>("fldGuid"),
						connectionDataRow.Field<String>("fldName"),
						connectionDataRow.Field<string>("fldProvider"),
						connectionDataRow.Field<String>("fldConnectionString"));
					connectionDefinitions.Add(connection);
				}
			}
			return connectionDefinitions;
		}

		/// <summary>
		/// Provider and connection string come from ConfigUtil.GetDatabase only on the first call;
		/// later calls return the cached instance, so later changes to the configuration are not
		/// seen.
		/// </summary>
		public static DbConnectionDefinition GetDefaultConnection()
		{
			if (defaultConnnectionDefinition == null)
			{
				// This instance carries DefaultConnectionId and DefaultConnectionName.
				defaultConnnectionDefinition = new DbConnectionDefinition(DefaultConnectionId, DefaultConnectionName,
					ConfigUtil.GetDatabase().Provider,
					ConfigUtil.GetDatabase().ConnectionString);
			}

			return defaultConnnectionDefinition;
		}

		/// <summary>
		/// Gets the connection data table.
		/// </summary>
		private static DataTable GetDbConnectionDefinitionDataTable(SystemDataManager dataManager)
		{
			DataTable dataTable = new DataTable();
			// The table comes back through the out parameter, which is why callers check the
			// result for null.
			dataManager.GetDataTable(TableDataSourceGuid, out dataTable);
			return dataTable;
		}
		#endregion
	}
}
