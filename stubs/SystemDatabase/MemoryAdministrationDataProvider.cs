using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Administration.Data.Sql;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its administration store, kept in memory for the life of the process: the
	/// workflow categories the administration service adds (id, name, parent, level), renamed and deleted by their id, and
	/// the workflow spaces it puts in them. A category's sub-tree lists its child categories (fldType 1) and then its
	/// workflow spaces (fldType 2). The organisation's roles are the organisation store's (fldName, fldTitleDesc); it keeps
	/// no page texts (a page's text ids stay as they are) and no tables; a workflow space's open instances are counted in
	/// the instance store (none without one). It keeps the directory property mappings, per property type: a save
	/// replaces the type's mapping, and within an ambient transaction it stands only if that transaction commits, as the
	/// SQL Server provider's write inside it would; a property a save adds is refused, as the SQL Server provider refuses
	/// it, when its SQL type is not a plain SQL Server type (ArgumentException). It holds none of the directory
	/// synchronisation service's state rows, so the service's state is the one read with no row (stopped, no dates).
	/// Listed by name (the class is internal, as the store contracts are):
	/// "SystemDatabase.MemoryAdministrationDataProvider, SystemDatabase". Each engine start (Initialize) starts from an
	/// empty store. Members no job reaches are not served.
	/// </summary>
	internal sealed class MemoryAdministrationDataProvider : IAdministrationDataProvider, IAdministrationDataProviderEx, IActiveDirectoryAdministrationDataProvider
	{
		sealed class Category
		{
			public Guid Id, ParentId;
			public string Name, Description;
			public byte LevelId;
		}

		static readonly object SyncRoot = new object();
		static readonly List<Category> categories = new List<Category>();
		static readonly List<Tuple<Guid, Guid>> spaces = new List<Tuple<Guid, Guid>>();
		static readonly Dictionary<PropertyType, List<ActiveDirectoryPropertyInfo>> directoryProperties = new Dictionary<PropertyType, List<ActiveDirectoryPropertyInfo>>();

		static Exception NotServed() { return new NotSupportedException("The system database's stand-in: its administration store does not serve this."); }

		public void Initialize(NameValueCollection config)
		{
			lock (SyncRoot)
			{
				categories.Clear();
				spaces.Clear();
				directoryProperties.Clear();
			}
		}

		public IDataReader GetCategorySubTree(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly)
		{
			var table = new DataTable();
			table.Columns.Add("fldNumber", typeof(Guid));
			table.Columns.Add("fldName", typeof(string));
			table.Columns.Add("fldType", typeof(int));
			lock (SyncRoot)
			{
				foreach (Category category in categories.Where(c => c.ParentId == parentId))
					table.Rows.Add(category.Id, category.Name, 1);
				foreach (var space in spaces.Where(s => s.Item2 == parentId))
					table.Rows.Add(space.Item1, "", 2);
			}
			return table.CreateDataReader();
		}

		public IDataReader GetCategory(Guid id)
		{
			var table = new DataTable();
			table.Columns.Add("fldNumber", typeof(Guid));
			table.Columns.Add("fldName", typeof(string));
			table.Columns.Add("fldDescription", typeof(string));
			table.Columns.Add("fldParentId", typeof(Guid));
			table.Columns.Add("fldLevelId", typeof(byte));
			lock (SyncRoot)
				foreach (Category category in categories.Where(c => c.Id == id))
					table.Rows.Add(category.Id, category.Name, category.Description, category.ParentId, category.LevelId);
			return table.CreateDataReader();
		}

		public void AddCategory(Guid id, string name, string description, Guid parentId, byte levelId)
		{
			lock (SyncRoot) categories.Add(new Category { Id = id, Name = name, Description = description, ParentId = parentId, LevelId = levelId });
		}

		public Guid UpdateCategory(Guid id, string name)
		{
			lock (SyncRoot) categories.Single(c => c.Id == id).Name = name;
			return id;
		}

		public void DeleteCategory(Guid id)
		{
			lock (SyncRoot)
			{
				categories.RemoveAll(c => c.Id == id);
				spaces.RemoveAll(s => s.Item2 == id);
			}
		}

		public void AddWorkflowSpaceToCategory(Guid workflowSpaceId, Guid categoryId) { lock (SyncRoot) spaces.Add(Tuple.Create(workflowSpaceId, categoryId)); }
		public void DeleteWorkflowSpaceFromCategory(Guid workflowSpaceId, Guid categoryId) { lock (SyncRoot) spaces.RemoveAll(s => s.Item1 == workflowSpaceId && s.Item2 == categoryId); }

		// The store keeps no page texts: a page's text ids stay as they are.
		public void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages, string culture, string pageName) { }


		public IDataReader GetOrganizationRoles()
		{
			var table = new DataTable { Columns = { { "fldName", typeof(string) }, { "fldTitleDesc", typeof(string) } } };
			foreach (var role in WorkflowRuntime.Engine.GetDataProviderWithCheck<IObsDataProvider>().GetOrganizationRoles())
				table.Rows.Add(role.RoleName, role.RoleTitle);
			return table.CreateDataReader();
		}

		public IDataReader GetTablesAdministartionTree(int userId, Guid parentTableId) { return new DataTable().CreateDataReader(); }
		public bool UserHasPermissionsOnTables(int userId) { return false; }

		public IDictionary<string, int> GetOpenInstancesCount(Guid workspaceId)
		{
			var instances = WorkflowRuntime.Engine.GetDataProvider<IWorkflowExecutionDataProvider>();
			return WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflowSpace(workspaceId).Workflows
				.ToDictionary(w => w.Name, w => instances == null ? 0 : instances.QueryWorkflowInstances(new WorkflowInstanceSelectArguments { WorkflowId = w.Id }, 0)
					.Count(i => i.Status < WorkflowInstanceStatus.Completed));
		}

		public IList<ActiveDirectoryPropertyInfo> GetCurrentActiveDirectoryProperties(PropertyType propertyType)
		{
			List<ActiveDirectoryPropertyInfo> properties;
			lock (SyncRoot)
				return directoryProperties.TryGetValue(propertyType, out properties) ? properties.ToList() : new List<ActiveDirectoryPropertyInfo>();
		}

		public IList<ActiveDirectoryPropertyInfo> UpdateActiveDirectoryProperties(PropertyType propertyType, IList<ActiveDirectoryPropertyInfo> activeDirectoryProperties)
		{
			var properties = activeDirectoryProperties.ToList();
			IList<ActiveDirectoryPropertyInfo> current = GetCurrentActiveDirectoryProperties(propertyType);
			// The SQL Server provider adds a column for each property the save adds (but the names it keeps on its own
			// tables) and refuses a type that is not a plain SQL Server type.
			string[] kept = propertyType == PropertyType.User ? new[] { "givenName", "sn", "sAMAccountName", "mail", "thumbnailPhoto" } : new[] { "name" };
			foreach (ActiveDirectoryPropertyInfo property in properties)
				if (!current.Any(p => p.PropertyName == property.PropertyName) && !kept.Contains(property.PropertyName))
					SqlAdministrationDataProvider.GetColumnSqlType(property.PropertySQLType);

			// Inside an ambient transaction the save stands only if the transaction commits.
			Transaction transaction = Transaction.Current;
			if (transaction == null)
				lock (SyncRoot) directoryProperties[propertyType] = properties;
			else
				transaction.TransactionCompleted += (sender, e) =>
				{
					if (e.Transaction.TransactionInformation.Status == TransactionStatus.Committed)
						lock (SyncRoot) directoryProperties[propertyType] = properties;
				};
			return new List<ActiveDirectoryPropertyInfo>();
		}

		public ActiveDirectoryServiceStatus GetState() { return new ActiveDirectoryServiceStatus(); }

		public MoveResult MoveCategory(Guid categoryId, Guid newParentId) { throw NotServed(); }
		public MoveResult MoveWorkflowSpaceToCategory(Guid workflowSpaceId, Guid oldCategoryId, Guid newCategoryId) { throw NotServed(); }
		public IDataReader GetStartPage(string culture) { throw NotServed(); }
		public IDataReader GetFormatDate() { throw NotServed(); }
		public string GetLanguageName(string language) { throw NotServed(); }
		public IDataReader GetDataForFilteredCombo(string filterValue, string filterColumn, int colOrder, string tableName, int pageSize, int pageNum, string searchValue) { throw NotServed(); }
		public IDataReader GetDataForCombo(int pageSize, int pageNum, string tableName, string columnName, string columnValue, string searchValue, int empId, int IactId) { throw NotServed(); }
		public IDataReader GetStoredProcedures() { throw NotServed(); }
		public IDataReader GetFunctions() { throw NotServed(); }
		public DbParameterCollection GetSpParameters(string spName, out string xmlParameters) { throw NotServed(); }
		public IDataReader GetComboFilter(string tableName, string fieldName, string sourceCombo, string sourceFldName, string fldValue, string dataTextField, string dataValueField) { throw NotServed(); }
		public IDataReader GetAdvancedComboData(string tableName, string textFieldName, string valueFieldName, string searchValue, int numberOfResults) { throw NotServed(); }
		public IDataReader GetTableDefinition(string tableName) { throw NotServed(); }
		public IDataReader GetUserTables(string culture) { throw NotServed(); }
		public IDataReader GetGeneralTables(string culture) { throw NotServed(); }
		public IDataReader GetExternalTables() { throw NotServed(); }
		public IDataReader GetTableSyscolumns(string tableName) { throw NotServed(); }
		public IDataReader GetTableFields(string tableName) { throw NotServed(); }
		public IDataReader GetTableFields(string tableName, string culture) { throw NotServed(); }
		public IDataReader GetTableFields(Guid tableId, string culture) { throw NotServed(); }
		public IDataReader GetTableSearchableFields(string tableName) { throw NotServed(); }
		public IDataReader GetTableSearchableFields(string tableName, string culture) { throw NotServed(); }
		public IDataReader GetTableSearchableFields(Guid tableId, string culture) { throw NotServed(); }
		public DataSet GetTableRows(string tableName, string culture, string searchCriteria, string dateFormat, string keyField) { throw NotServed(); }
		public DataSet GetTableRows(Guid tableId, string tableName, string culture, string searchCriteria, string dateFormat, string keyField) { throw NotServed(); }
		public DataSet GetEmployees(string searchCriteria) { throw NotServed(); }
		public string[] GetTableName(Guid tableId, string culture) { throw NotServed(); }
		public string[] GetTableName(string tableName, string culture, ref Guid tableId) { throw NotServed(); }
		public string UpdateTableFields(string tableName, string tableAlias, string fieldsList, Guid tableId, string culture) { throw NotServed(); }
		public string RemoveTableFields(string tableName, string fieldName) { throw NotServed(); }
		public byte GetColumnType(string tableName, string columnName) { throw NotServed(); }
		public IDataReader GetCategorySubTree(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter) { throw NotServed(); }
		public IDataReader GetAllWorkflows(int userId, bool isAdministrator, bool isDeveloper) { throw NotServed(); }
		public IDataReader GetAllWorkflowsDashboard(int userId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter) { throw NotServed(); }
		public IDataReader CheckAccessCategoriesAndWorkflows(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly) { throw NotServed(); }
		public IDataReader GetSolutions(int startIndex, int count, string filter) { throw NotServed(); }
		public IDataReader GetWorkflowTables(Guid workflowSpaceId, IEnumerable<string> tableNames, int userId, string culture, bool isGlobalAdmin) { throw NotServed(); }
		public IDataReader GetEmployeeTitles() { throw NotServed(); }
		public IDataReader GetCalendars() { throw NotServed(); }
		public IDataReader GetLabels(int prmGroupId, string prmEmpLng) { throw NotServed(); }
		public string IsGlobalAdmin(int userId) { throw NotServed(); }
		public IDataReader GetEmployeeData(int userId) { throw NotServed(); }
		public string[] GetGlobalSystemText(string[] texts, string culture, string pageName, string xmlText) { throw NotServed(); }
		public IDataReader GetAggregateFunctions() { throw NotServed(); }
		public void ValidateStatisticExpression(Guid workflowId, string expression) { throw NotServed(); }
		public IDataReader GetMenu(int pageNumber, string culture) { throw NotServed(); }
		public System.Data.Common.DbCommand BuildCommand(string connectionString, string commandText, CommandType commandType) { throw NotServed(); }
		public IDataReader GetUserStoredProcedures() { throw NotServed(); }
		public IEnumerable<string> GetUserStoredProcedures(DbConnectionDefinition connection) { throw NotServed(); }
		public DataTable GetQuerySchema(string connectionString, string query, CommandType commandType) { throw NotServed(); }
		public IDataReader GetWorkspacesWithTables(int userId) { throw NotServed(); }
		public IDataReader GetTablesByWorkspace(int userId, Guid workspaceId) { throw NotServed(); }
		public IDataReader GetProductInformation() { throw NotServed(); }
		public IDataReader GetWorkflowVersionDetails(Guid workflowId) { throw NotServed(); }
	}
}
