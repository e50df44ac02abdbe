/*
 * Keeps a registry of the engine's predefined data source definitions, keyed by Guid, and serves
 * their table contents as DataSets. Definitions come from the system data source provider at
 * construction and again for each added assembly, and each one gets this manager as its
 * DataManager. GetData loads a system table together with every definition sharing its set name
 * into one DataSet, links the tables by foreign keys and caches the result under the list of
 * member ids. Refresh and TableSchemaChanged publish a change message when a notification service
 * exists. RefreshInternal drops the cached set holding an id and resets that definition's schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;
using System.Reflection;
using System.Collections;
using System.Linq;
using SelleZo.Sequence.Utility;
using System.CodeDom.Compiler;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using System.Data.SqlClient;

namespace SelleZo.Sequence.Runtime
{
	public sealed class SystemDataManager
	{
		/// <summary>
		/// This one shared empty dictionary is passed as the key argument to every table load; this
		/// class never adds to it.
		/// </summary>
		private static readonly Dictionary<string, object> emptyDataKey = new Dictionary<string, object>(0);
		/// <summary>
		/// Static, so registration through RegisterDataSourceDefinition is serialized across all
		/// manager instances, not only this one.
		/// </summary>
		private static object lockObject = new object();
		private readonly IWorkflowEngine engine;
		private Dictionary<System.Guid, DbPredefinedDataSourceDefinition> dbDataSourceDefinitionCache;
		/// <summary>
		/// Keys are lists compared by reference, so lookups scan each entry with Contains instead
		/// of hashing. Each list holds the ids of every table in one cached DataSet. The dictionary
		/// also serves as the monitor for all cache access.
		/// </summary>
		private IDictionary<List<Guid>, DataSet> dbDataSourceDataCache = new Dictionary<List<Guid>, DataSet>();


		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SystemDataManager"/> class tied to the specified <paramref name="engine"/>.
		/// </summary>
		/// <param name="engine">An <see cref="IWorkflowEngine"/> instance that this instance to manage the data sources  of.</param>
		public SystemDataManager(IWorkflowEngine engine)
		{
			this.engine = engine;

			// Registers with a null assembly, so what the provider returns for null decides the
			// first definitions. No lock is taken because no other caller can reach the instance
			// yet.
			this.RegisterDataSourceDefinitions(null);
		}
		
		#endregion


		#region Properties

		internal IWorkflowEngine Engine
		{
			get { return this.engine; }
		}

		/// <summary>
		/// The registered data source definitions, those of the core and of each part (the deployment's system
		/// tables step lists them).
		/// </summary>
		internal IEnumerable<DbPredefinedDataSourceDefinition> DataSourceDefinitions
		{
			// Returns the dictionary's live value collection, not a copy.
			get { return this.dbDataSourceDefinitionCache.Values; }
		}

		#endregion

		#region Methods

		#region Public

		public DataSet GetData(string systemTableDataSourceGuid)
		{
			// The Guid constructor throws FormatException for a malformed string and
			// ArgumentNullException for null, before any lookup runs.
			return GetData(new Guid(systemTableDataSourceGuid));
		}

		public DataSet GetData(Guid systemTableDataSourceGuid)
		{
			DataSet dataSet = null;

			DbPredefinedDataSourceDefinition dsDef = GetDataSourceDefinition(systemTableDataSourceGuid);

			// Definitions without caching support skip both branches, and the method returns null
			// for them.
			if (dsDef.SupportsCaching)
			{
				if (dsDef is DbSystemTableDataSourceDefinition)
				{
					DbSystemTableDataSourceDefinition ds = (DbSystemTableDataSourceDefinition)dsDef;


					// The cache is checked once before taking the lock and again inside it, so two
					// threads that miss together load the set only once. GetDataSetIfExists takes
					// the same monitor again, which a Monitor lock allows.
					if (!this.GetDataSetIfExists(ds, out dataSet))
					{
						lock (dbDataSourceDataCache)
						{
							if (!this.GetDataSetIfExists(ds, out dataSet))
							{
								dataSet = this.LoadDataSet((DbSystemTableDataSourceDefinition)dsDef, true);
							}
						}
					}
				}
				else
				{
					// Other definition kinds are loaded anew into a one-table DataSet on each call
					// and are never put in the data cache.
					dataSet = new DataSet();
					
					SystemDataTable dataTable  = new SystemDataTable(dsDef.TableName);

					((IDbTableDataSourceExecutor)dsDef.GetExecutor()).LoadDataTable(dataTable, emptyDataKey);

					dataSet.Tables.Add(dataTable);
				}
			}

			return dataSet;
		}

		/// <summary>
		/// Gets a <see cref="DbPredefinedDataSourceDefinition"/> object with the specified identifier.
		/// </summary>
		/// <param name="systemTableDataSourceGuid"></param>
		/// <returns>The <see cref="DbPredefinedDataSourceDefinition"/> with the specified <paramref name="systemTableDataSourceGuid"/>.</returns>
		public DbPredefinedDataSourceDefinition GetDataSourceDefinition(string systemTableDataSourceGuid)
		{
			return GetDataSourceDefinition(new System.Guid(systemTableDataSourceGuid));
		}

		/// <summary>
		/// Gets a <see cref="DbPredefinedDataSourceDefinition"/> object with the specified identifier.
		/// </summary>
		/// <param name="systemTableDataSourceGuid"></param>
		/// <returns>The <see cref="DbPredefinedDataSourceDefinition"/> with the specified <paramref name="systemTableDataSourceGuid"/>.</returns>
		public DbPredefinedDataSourceDefinition GetDataSourceDefinition(Guid systemTableDataSourceGuid)
		{
			Guard.ArgumentNotEmpty("systemTableDataSourceGuid", systemTableDataSourceGuid);

			DbPredefinedDataSourceDefinition rval;

			// An unknown id throws rather than returning null; use TryGetDataSourceDefinition to
			// probe without an exception.
			if (this.dbDataSourceDefinitionCache.TryGetValue(systemTableDataSourceGuid, out rval))
			{
				return rval;
			}
			else
			{
				throw ThrowUtil.ItemDoesNotExist(Rs.ExSystemDataSourceDoesNotExist);
			}
		}

		public ISystemDefinitionView GetSystemDefinitionView(string systemTableDataSourceGuid)
		{
			return this.GetSystemDefinitionView(new Guid(systemTableDataSourceGuid));
		}

		public ISystemDefinitionView GetSystemDefinitionView(Guid systemTableDataSourceGuid)
		{
			ISystemDefinitionView rval = null;

			DbPredefinedDataSourceDefinition definition = this.GetDataSourceDefinition(systemTableDataSourceGuid);

			// Only system-table definitions have a view, and other kinds give null. An unknown id
			// has already thrown in GetDataSourceDefinition.
			if (definition != null && definition is DbSystemTableDataSourceDefinition)
			{
				rval = (definition as DbSystemTableDataSourceDefinition).GetSystemDefinitionView();
			}

			return rval;
		}

		/// <summary>
		/// Gets a <see cref="DbPredefinedDataSourceDefinition"/> object with the specified identifier.
		/// </summary>
		/// <param name="systemTableDataSourceGuid"></param>
		/// <returns><see langword="true"/> if a definition with the specified <paramref name="systemTableDataSourceGuid"/> exists.</returns>
		public bool TryGetDataSourceDefinition(string systemTableDataSourceGuid, out DbPredefinedDataSourceDefinition definition)
		{
			return this.TryGetDataSourceDefinition(new Guid(systemTableDataSourceGuid), out definition);
		}

		/// <summary>
		/// Gets a <see cref="DbPredefinedDataSourceDefinition"/> object with the specified identifier.
		/// </summary>
		/// <param name="systemTableDataSourceGuid"></param>
		/// <returns><see langword="true"/> if a definition with the specified <paramref name="systemTableDataSourceGuid"/> exists.</returns>
		public bool TryGetDataSourceDefinition(Guid systemTableDataSourceGuid, out DbPredefinedDataSourceDefinition definition)
		{
			Guard.ArgumentNotEmpty("systemTableDataSourceGuid", systemTableDataSourceGuid);

			return this.dbDataSourceDefinitionCache.TryGetValue(systemTableDataSourceGuid, out definition);
		}

		/// <summary>
		/// Clears the cached system tables content.
		/// </summary>
		public void RefreshAll()
		{
			// Drops every cached DataSet but keeps the registered definitions and their schemas,
			// so the next GetData reloads from the executors.
			lock(this.dbDataSourceDataCache)
			{
				this.dbDataSourceDataCache.Clear();
			}
		}

		/// <summary>
		/// Reloads a system tables content in memory.
		/// </summary>
		/// <param name="systemTableDataSourceGuid">The identifier of the system table data source.</param>
		public void Refresh(string systemTableDataSourceGuid)
		{
			Refresh(new System.Guid(systemTableDataSourceGuid));
		}

		/// <summary>
		/// Reloads a system tables content in memory.
		/// </summary>
		/// <param name="systemTableDataSourceGuid">The identifier of the system table data source.</param>
		public void Refresh(Guid systemTableDataSourceGuid)
		{
			INotificationService notificationSvc = this.engine.GetService<INotificationService>();
			// When a notification service exists, the local cache is not touched here and the
			// refresh is published as a message instead. Only without the service does this call
			// reset the cache directly.
			if (notificationSvc != null)
			{
				SystemDataChangeNotificationMessage reconciliationMessage = new SystemDataChangeNotificationMessage(systemTableDataSourceGuid);
				notificationSvc.Notify(reconciliationMessage);
			}
			else
			{
				this.RefreshInternal(systemTableDataSourceGuid);
			}
		}

		public void RegisterDataSourceDefinition(Assembly assembly)
		{
			Guard.ArgumentNotNull("assembly", assembly);

			lock (lockObject)
			{
				this.RegisterDataSourceDefinitions(assembly);
			}
		}

		#endregion

		internal void RefreshInternal(System.Guid systemTableDataSourceGuid)
		{
			lock (this.dbDataSourceDataCache)
			{
				// clear cache data
				foreach (KeyValuePair<List<Guid>, DataSet> item in dbDataSourceDataCache)
				{
					// One DataSet holds a whole set, so removing the entry that lists this id also
					// drops its siblings. The loop breaks right after Remove because enumerating a
					// Dictionary after it changes throws.
					if (item.Key.Contains(systemTableDataSourceGuid))
					{
						dbDataSourceDataCache.Remove(item.Key);
						break;
					}
				}

				// reset cached table schema
				if (this.dbDataSourceDefinitionCache.ContainsKey(systemTableDataSourceGuid))
				{
					this.dbDataSourceDefinitionCache[systemTableDataSourceGuid].ResetTableSchemaInternal();
				}
			}
		}

		internal void GetDataTable(Guid systemTableDataSourceGuid, out DataTable table)
		{
			DbPredefinedDataSourceDefinition dsDef = this.GetDataSourceDefinition(systemTableDataSourceGuid);
			DataSet dataSet = this.GetData(systemTableDataSourceGuid);
			table = null;

			// The table is null when GetData returned null, as it does for definitions without
			// caching support, or when the set lacks the table name.
			if (dataSet != null && dataSet.Tables.Contains(dsDef.TableName))
			{
				table = dataSet.Tables[dsDef.TableName];
			}
		}

		internal void Clear()
		{
			// Both caches are emptied and then set to null, so methods that read either cache
			// cannot be used on this instance afterwards.
			this.dbDataSourceDefinitionCache.Clear();
			this.dbDataSourceDataCache.Clear();

			this.dbDataSourceDefinitionCache = null;
			this.dbDataSourceDataCache = null;
		}
		#endregion

		DataSet LoadDataSet(DbSystemTableDataSourceDefinition ds, bool addtoCache)
		{
			DataSet dataSet = new DataSet();

			// A null or empty set name leaves the DataSet's default name.
			if (!string.IsNullOrEmpty(ds.SetName))
			{
				dataSet.DataSetName = ds.SetName;
			}

			DbSystemTableDataSourceExecutor executor = ds.GetExecutor() as DbSystemTableDataSourceExecutor;

			SystemDataTable dataTable = new SystemDataTable(ds.TableName);
			executor.LoadDataTableInternal(dataTable, emptyDataKey);

			if (dataTable != null)
			{
				List<Guid> guidList = new List<Guid>();

				AddTable(ds.Id, guidList, dataSet, dataTable);

				// Siblings are the other system-table definitions whose non-empty SetName equals
				// this one's. Example: A and B are both in set S. GetData(A) loads A, then B, and
				// caches the set under [A, B]; a later GetData(B) finds that entry through
				// Contains. With an empty SetName nothing matches, and the set holds one table.
				var aux = this.dbDataSourceDefinitionCache.Values.OfType<DbSystemTableDataSourceDefinition>().Where(dsd => dsd.Id != ds.Id && !string.IsNullOrEmpty(dsd.SetName) && dsd.SetName == ds.SetName); 

				foreach (DbSystemTableDataSourceDefinition tableDef in aux)
				{
					dataTable = new SystemDataTable(tableDef.TableName);
					DbSystemTableDataSourceExecutor subexecutor = tableDef.GetExecutor() as DbSystemTableDataSourceExecutor;

					subexecutor.LoadDataTableInternal(dataTable, emptyDataKey);
					
					AddTable(tableDef.Id, guidList, dataSet, dataTable);
				}

				if (addtoCache)
				{
					// The DataSet is cached before the relations are built. Because the cached
					// entry is this same object, the relations added below reach the cache too.
					// This runs inside GetData's lock.
					this.dbDataSourceDataCache.Add(guidList, dataSet);
				}

				// A relation needs two tables, so a single-table set skips this step.
				if (dataSet.Tables.Count > 1)
				{
					FixRelations(dataSet, guidList);
				}

				return dataSet;
			}

			return null;
		}

		void FixRelations(DataSet dataSet, List<Guid> guids)
		{
			foreach (Guid dsGuid in guids)
			{
				DbSystemTableDataSourceDefinition dsDef = GetDataSourceDefinition(dsGuid) as DbSystemTableDataSourceDefinition;

				if (dataSet.Tables.Contains(dsDef.TableName))
				{
					DataTable parentTable = dataSet.Tables[dsDef.TableName];
					// Each foreign key whose referenced table is in the set becomes a
					// DataRelation, with the referenced column as parent and this table's referrer
					// column as child. Keys that point outside the set are skipped. AcceptChanges
					// then commits the loaded rows.
					foreach (DbTableForeignKey foreignKey in dsDef.TableSchema.ForeignKeys)
					{
						if (dataSet.Tables.Contains(foreignKey.ReferencedTable))
						{
							dataSet.Relations.Add(dataSet.Tables[foreignKey.ReferencedTable].Columns[foreignKey.ReferencedColumn], dataSet.Tables[dsDef.TableName].Columns[foreignKey.ReferrerColumn]);
						}

						dataSet.AcceptChanges();
					}
				}
			}
		}


		void AddTable(Guid id, List<Guid> guidList, DataSet dataSet, DataTable dataTable)
		{
			// The id is recorded only when its table is added, which keeps the key list and the
			// set's tables in step.
			if (dataTable != null)
			{
				guidList.Add(id);
				dataSet.Tables.Add(dataTable);
			}
		}

		#region Private

		void RegisterDataSourceDefinitions(Assembly assembly)
		{
			try
			{
				IDbSystemDataSourceProvider sysDsProvider = this.engine.GetDataProviderWithCheck<IDbSystemDataSourceProvider>();

				// The registry is created on the first registration and reused by later
				// per-assembly registrations, so definitions accumulate.
				if (this.dbDataSourceDefinitionCache == null)
				{
					this.dbDataSourceDefinitionCache = new Dictionary<System.Guid, DbPredefinedDataSourceDefinition>();
				}

				IEnumerable<DbPredefinedDataSourceDefinition> dbPredefinedDataSourceDefinitions = sysDsProvider.GetSystemTablesDataSources(assembly);
				foreach (DbPredefinedDataSourceDefinition definition in dbPredefinedDataSourceDefinitions)
				{
					// A duplicate id throws partway through the loop, and definitions registered
					// before it stay in the registry.
					RegisterDataSourceDefinitionNoLock(definition);
				}
			}
			catch
			{
				throw;
			}
		}

		void RegisterDataSourceDefinitionNoLock(DbPredefinedDataSourceDefinition definition)
		{
			// The duplicate check runs before any setup, so a rejected definition is left
			// unchanged.
			if (this.dbDataSourceDefinitionCache.ContainsKey(definition.Id))
			{
				throw ThrowUtil.PredefinedDataSourceDefinitionAlreadyRegistered(definition.Id);
			}

			definition.SetAsOwner();
			definition.FixUpParentChildRelationship();
			definition.SetReadOnly();
			
			// all data source definitions must know about the data manager 
			// so that they can invoke the TableSchemaChanged method on change
			definition.DataManager = this;

			// Setup runs before the Add, so no definition enters the registry without it.
			this.dbDataSourceDefinitionCache.Add(definition.Id, definition);
		}

		bool GetDataSetIfExists(DbSystemTableDataSourceDefinition dsDef, out DataSet ds)
		{
			ds = null;

			Guid dsdGuid = dsDef.Id;
			// The lock keeps loaders from adding an entry during the scan. The first key list that
			// contains the id wins.
			lock (this.dbDataSourceDataCache)
			{
				foreach (KeyValuePair<List<Guid>, DataSet> item in this.dbDataSourceDataCache)
				{
					if (item.Key.Contains(dsdGuid))
					{
						ds = item.Value;
						return true;
					}
				}
			}

			return false;
		}

		internal void TableSchemaChanged(Guid systemTableDataSourceGuid)
		{
			// Unlike Refresh, this does nothing when no notification service exists, and the local
			// cache stays as it is.
			INotificationService notificationSvc = this.engine.GetService<INotificationService>();
			if (notificationSvc != null)
			{
				SystemDataChangeNotificationMessage reconciliationMessage = new SystemDataChangeNotificationMessage(systemTableDataSourceGuid);
				notificationSvc.Notify(reconciliationMessage);
			}
		}

		#endregion

	}

}
