/*
 * Serves as an abstract base for administration data access and implements four provider
 * interfaces, nearly all of whose members are left abstract for a concrete subclass to supply.
 * Initialize builds a DataProvider from configuration through DataProviderFactory and stores it in
 * a private field. Subclasses can read that field only through the protected Provider property.
 * The one interface member with a body here, the explicit GetGlobalSystemText, forwards to the
 * public abstract overload, so callers going through the interface and callers going through the
 * class reach the same subclass code.
 */
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Administration.Data
{
	/// <summary>
	/// Having no access modifier, the class is internal to its assembly; being abstract, it is used
	/// only through a concrete subclass that overrides every abstract member below.
	/// </summary>
	abstract class AdministrationDataProvider : IDataProvider, IAdministrationDataProvider, IAdministrationDataProviderEx, IActiveDirectoryAdministrationDataProvider
	{
		/// <summary>
		/// Passes the configuration unchanged to the factory and keeps the result; a second call
		/// replaces the stored provider rather than adding to it.
		/// </summary>
		public void Initialize(NameValueCollection config)
		{
            provider = DataProviderFactory.Create(config);
		}

		/// <summary>
		/// Inside the class, an explicit interface implementation cannot be called by its simple
		/// name, so this call binds to the public abstract method and not back to itself, which
		/// avoids endless recursion.
		/// </summary>
		string[] IAdministrationDataProvider.GetGlobalSystemText(string[] texts, string culture, string pageName, string xmlText)
		{
			return this.GetGlobalSystemText(texts, culture, pageName, xmlText);
		}

        /// <summary>
        /// Read-only for subclasses and null until Initialize has run, so any subclass member that
        /// uses it needs Initialize to have been called first.
        /// </summary>
        protected DataProvider Provider
        {
            get { return provider; }
        }

        public abstract MoveResult MoveCategory(System.Guid categoryId, System.Guid newParentId);

        public abstract MoveResult MoveWorkflowSpaceToCategory(
            System.Guid workflowSpaceId, System.Guid oldCategoryId, System.Guid newCategoryId);

		public abstract IDataReader GetStartPage(string culture);

		public abstract IDataReader GetFormatDate();

		public abstract string GetLanguageName(string language);

		public abstract IDataReader GetDataForFilteredCombo(string filterValue, string filterColumn, int colOrder,
			string tableName, int pageSize, int pageNum, string searchValue);

		public abstract IDataReader GetDataForCombo(int pageSize, int pageNum, string tableName, string columnName, string columnValue, string searchValue, int empId, int IactId);

		public abstract IDataReader GetStoredProcedures();

		public abstract IDataReader GetFunctions();

		public abstract IDataReader GetOrganizationRoles();

		/// <summary>
		/// C# requires every override to assign xmlParameters before returning, so callers always
		/// get it alongside the returned parameter collection.
		/// </summary>
		public abstract DbParameterCollection GetSpParameters(string spName, out string xmlParameters);

		public abstract IDataReader GetComboFilter(string tableName, string fieldName, string sourceCombo, string sourceFldName, string fldValue, string dataTextField, string dataValueField);

		public abstract IDataReader GetAdvancedComboData(
			string tableName, string textFieldName, string valueFieldName, string searchValue, int numberOfResults);

		public abstract IDataReader GetTableDefinition(string tableName);

		public abstract IDataReader GetUserTables(string culture);

        public abstract IDataReader GetGeneralTables(string culture);

        public abstract IDataReader GetExternalTables();

		public abstract IDataReader GetTableSyscolumns(string tableName);

		public abstract IDataReader GetTableFields(string tableName);

        public abstract IDataReader GetTableFields(string tableName, string culture);

        public abstract IDataReader GetTableFields(System.Guid tableId, string culture);

		public abstract IDataReader GetTableSearchableFields(string tableName);

        public abstract IDataReader GetTableSearchableFields(string tableName, string culture);

        public abstract IDataReader GetTableSearchableFields(System.Guid tableId, string culture);

        public abstract DataSet GetTableRows(string tableName, string culture, string searchCriteria, string dateFormat, string keyField);

        public abstract DataSet GetTableRows(System.Guid tableId, string tableName, string culture, string searchCriteria, string dateFormat, string keyField);

		public abstract DataSet GetEmployees(string searchCriteria);

        public abstract string[] GetTableName(System.Guid tableId, string culture);

		/// <summary>
		/// Because tableId is passed by ref, an override can hand the table's identifier back to
		/// the caller in addition to the returned names.
		/// </summary>
		public abstract string[] GetTableName(string tableName, string culture, ref System.Guid tableId);

        /// <summary>
        /// Takes both the table name and its Guid, so an override has both keys available when it
        /// applies the field list.
        /// </summary>
        public abstract string UpdateTableFields(string tableName, string tableAlias, string fieldsList, System.Guid tableId, string culture);

        public abstract string RemoveTableFields(string tableName, string fieldName);

		public abstract byte GetColumnType(string tableName, string columnName);

		public abstract IDataReader GetEmployeeTitles();

		public abstract IDataReader GetCalendars();

		public abstract IDataReader GetLabels(int prmGroupId, string prmEmpLng);

		public abstract string IsGlobalAdmin(int userId);

		public abstract IDataReader GetEmployeeData(int userId);

		public abstract IDataReader GetWorkflowTables(
			System.Guid workflowSpaceId, System.Collections.Generic.IEnumerable<string> tableNames, int userId, string culture, bool isGlobalAdmin);

        /// <summary>
        /// This paged overload adds startIndex, count and filter; the overload that follows takes a
        /// readOnly flag instead.
        /// </summary>
        public abstract IDataReader GetCategorySubTree(
            int userId, System.Guid parentId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter);

        public abstract IDataReader GetCategorySubTree(
			int userId, System.Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly);

		public abstract IDataReader GetAllWorkflows(int userId, bool isAdministrator, bool isDeveloper);

        public abstract IDataReader GetAllWorkflowsDashboard(int userId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter);

        public abstract IDataReader CheckAccessCategoriesAndWorkflows(
			int userId, System.Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly);

		public abstract IDataReader GetCategory(System.Guid id);

		public abstract void AddCategory(System.Guid id, string name, string description, System.Guid parentId, byte levelId);

		public abstract System.Guid UpdateCategory(System.Guid id, string name);

		public abstract void DeleteCategory(System.Guid id);

		public abstract void AddWorkflowSpaceToCategory(System.Guid workflowSpaceId, System.Guid categoryId);

		public abstract void DeleteWorkflowSpaceFromCategory(System.Guid workflowSpaceId, System.Guid categoryId);

        public abstract IDataReader GetSolutions(int startIndex, int count, string filter);

        public abstract IDataReader GetAggregateFunctions();

		public abstract void ValidateStatisticExpression(System.Guid workflowId, string expression);

		public abstract IDataReader GetMenu(int pageNumber, string culture);

		public abstract void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages, string culture, string pageName);

		public abstract string[] GetGlobalSystemText(string[] texts, string culture, string pageName, string xmlText);

		/// <summary>
		/// Receives the connection string as an argument rather than reading it from stored state,
		/// so each call can name its own target connection.
		/// </summary>
		public abstract DbCommand BuildCommand(string connectionString, string commandText, CommandType commandType);
        public abstract IDataReader GetUserStoredProcedures();

        /// <summary>
        /// This overload receives an explicit connection definition and returns plain names rather
        /// than a reader, unlike the parameterless overload above.
        /// </summary>
        public abstract System.Collections.Generic.IEnumerable<string> GetUserStoredProcedures(DbConnectionDefinition connection);
        /// <summary>
        /// Like BuildCommand, this takes the connection string and command type from the caller for
        /// each call.
        /// </summary>
        public abstract DataTable GetQuerySchema(string connectionString, string query, CommandType commandType);

        public abstract bool UserHasPermissionsOnTables(int userId);

        public abstract IDataReader GetTablesAdministartionTree(int userId, System.Guid parentTableId);

        public abstract IDataReader GetWorkspacesWithTables(int userId);

        public abstract IDataReader GetTablesByWorkspace(int userId, System.Guid workspaceId);

		public abstract IDataReader GetProductInformation();

		public abstract System.Collections.Generic.IDictionary<string, int> GetOpenInstancesCount(System.Guid workspaceId);

        public abstract IDataReader GetWorkflowVersionDetails(System.Guid workflowId);

		public abstract System.Collections.Generic.IList<ActiveDirectoryPropertyInfo> GetCurrentActiveDirectoryProperties(PropertyType propertyType);

		/// <summary>
		/// Receives a list of properties and returns one, so callers should use the returned list
		/// rather than assume the list they passed in was updated.
		/// </summary>
		public abstract System.Collections.Generic.IList<ActiveDirectoryPropertyInfo> UpdateActiveDirectoryProperties(PropertyType propertyType, System.Collections.Generic.IList<ActiveDirectoryPropertyInfo> activeDirectoryProperties);
                
        public abstract ActiveDirectoryServiceStatus GetState(); 
        
        /// <summary>
        /// Assigned only in Initialize; keeping it private means subclasses can read it through
        /// Provider but cannot replace it.
        /// </summary>
        private DataProvider provider;
	}
}
