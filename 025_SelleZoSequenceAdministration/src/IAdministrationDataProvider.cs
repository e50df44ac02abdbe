/*
 * Declares the internal data-access contracts used by the administration layer. One interface
 * covers categories, workflow spaces, table metadata, combo data, localized texts and statistics.
 * An extended interface covers ad hoc commands, query schemas, table administration and product
 * data. Both extend IDataProvider, and most reads hand back an IDataReader or DataSet rather than
 * typed objects. Compared with the public service interfaces declared alongside, several methods
 * here take access flags, an XML text or a raw connection string that the service-level signatures
 * do not.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Administration
{
	/// <summary>
	/// Internal visibility keeps it out of the assembly's public surface, while
	/// IAdministrationService exposes a closely matching member set publicly.
	/// </summary>
	internal interface IAdministrationDataProvider : IDataProvider
	{
		#region Category

		/// <summary>
		/// Returns MoveResult, whose members separate success, failure, a name conflict at the
		/// destination and an unsupported move.
		/// </summary>
		MoveResult MoveCategory(Guid categoryId, Guid newParentId);

		#endregion

		#region Workflow Space

		/// <summary>
		/// Takes both the old and the new category id, matching the category-specific add and
		/// delete methods below, so the caller must know which category link is being moved.
		/// </summary>
		MoveResult MoveWorkflowSpaceToCategory(Guid workflowSpaceId, Guid oldCategoryId, Guid newCategoryId);

		#endregion
		
		#region Standard
		
		#region General Data

		IDataReader GetStartPage(string culture);

		IDataReader GetFormatDate();

		string GetLanguageName(string language);

		/// <summary>
		/// Paged by pageSize and pageNum, unlike the startIndex and count paging used by the
		/// category tree, dashboard and solution queries.
		/// </summary>
		IDataReader GetDataForFilteredCombo(string filterValue, string filterColumn, int colOrder,
		                                    string tableName, int pageSize, int pageNum, string searchValue);

		IDataReader GetDataForCombo(int pageSize, int pageNum, string tableName, string columnName,
		                            string columnValue, string searchValue, int empId, int IactId);

		IDataReader GetStoredProcedures();

		IDataReader GetFunctions();

		IDataReader GetOrganizationRoles();

		/// <summary>
		/// Yields two results: the returned parameter collection and the string assigned to
		/// xmlParameters, which the out modifier obliges the implementation to set before
		/// returning.
		/// </summary>
		DbParameterCollection GetSpParameters(string spName, out string xmlParameters);

		IDataReader GetComboFilter(string tableName, string fieldName, string sourceCombo, string sourceFldName,
		                           string fldValue, string dataTextField, string dataValueField);

		IDataReader GetAdvancedComboData(string tableName, string textFieldName, string valueFieldName,
		                                 string searchValue, int numberOfResults);

		IDataReader GetTableDefinition(string tableName);

		IDataReader GetUserTables(string culture);

		IDataReader GetGeneralTables(string culture);

		IDataReader GetExternalTables();

		IDataReader GetTableSyscolumns(string tableName);

		/// <summary>
		/// These overloads address a table by name alone, by name plus culture, or by its Guid plus
		/// culture; the same three shapes recur for searchable fields.
		/// </summary>
		IDataReader GetTableFields(string tableName);

		IDataReader GetTableFields(string tableName, string culture);

		IDataReader GetTableFields(Guid tableId, string culture);

		IDataReader GetTableSearchableFields(string tableName);

		IDataReader GetTableSearchableFields(string tableName, string culture);

		IDataReader GetTableSearchableFields(Guid tableId, string culture);

		DataSet GetTableRows(string tableName, string culture, string searchCriteria, string dateFormat,
		                     string keyField);

		/// <summary>
		/// Same as the overload above but also receives the table's Guid alongside its name.
		/// </summary>
		DataSet GetTableRows(Guid tableId, string tableName, string culture, string searchCriteria, string dateFormat,
		                     string keyField);

		DataSet GetEmployees(string searchCriteria);

		string[] GetTableName(Guid tableId, string culture);

		/// <summary>
		/// tableId is passed by ref, so the implementation can read the caller's value and also
		/// overwrite it, while the string array is the method's main result.
		/// </summary>
		string[] GetTableName(string tableName, string culture, ref Guid tableId);

		string UpdateTableFields(string tableName, string tableAlias, string fieldsList, Guid tableId,
		                         string culture);

		string RemoveTableFields(string tableName, string fieldName);

		/// <summary>
		/// Byte is the same type as the byte returned by the public service's GetColumnType.
		/// </summary>
		Byte GetColumnType(string tableName, string columnName);

		#endregion
		
		#region Categories and WorkflowSpaces

		/// <summary>
		/// Takes isAdministrator and isDeveloper explicitly; the public service overloads of this
		/// and the next four queries have no such parameters.
		/// </summary>
		IDataReader GetCategorySubTree(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter);

		IDataReader GetCategorySubTree(int userId, Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly);

		IDataReader GetAllWorkflows(int userId, bool isAdministrator, bool isDeveloper);

		IDataReader GetAllWorkflowsDashboard(int userId, bool isAdministrator, bool isDeveloper, int startIndex, int count, string filter);

		IDataReader CheckAccessCategoriesAndWorkflows(int userId, System.Guid parentId, bool isAdministrator, bool isDeveloper, bool readOnly);

		IDataReader GetCategory(Guid id);

		void AddCategory(Guid id, string name, string description, Guid parentId, Byte levelId);

		Guid UpdateCategory(Guid id, string name);

		void DeleteCategory(Guid id);

		void AddWorkflowSpaceToCategory(Guid workflowSpaceId, Guid categoryId);

		void DeleteWorkflowSpaceFromCategory(Guid workflowSpaceId, Guid categoryId);

		#endregion

		IDataReader GetSolutions(int startIndex, int count, string filter);
		
		IDataReader GetWorkflowTables(Guid workflowSpaceId, IEnumerable<string> tableNames, int userId, string culture, bool isGlobalAdmin);

		IDataReader GetEmployeeTitles();

		IDataReader GetCalendars();

		IDataReader GetLabels(int prmGroupId, string prmEmpLng);

		string IsGlobalAdmin(int userId);

		IDataReader GetEmployeeData(int userId);

		/// <summary>
		/// Being void, it can hand data back to the caller by writing into the elements of these
		/// three arrays.
		/// </summary>
		void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages, string culture, string pageName);

		/// <summary>
		/// Takes an xmlText argument that the public GetGlobalSystemText lacks.
		/// </summary>
		string[] GetGlobalSystemText(string[] texts, string culture, string pageName, string xmlText);

		#endregion
		
		#region Statistics

		IDataReader GetAggregateFunctions();

		void ValidateStatisticExpression(Guid workflowId, string expression);

		#endregion

		IDataReader GetMenu(int pageNumber, string culture);
	}

    /// <summary>
    /// Its command and schema methods take a raw connection string, where IAdministrationServiceEx
    /// takes a connection name or no connection argument at all.
    /// </summary>
    internal interface IAdministrationDataProviderEx : IDataProvider
	{
		DbCommand BuildCommand(String connectionString, String commandText, CommandType commandType);

		IDataReader GetUserStoredProcedures();

		/// <summary>
		/// Overload that returns procedure names as strings for a given DbConnectionDefinition
		/// instead of an open reader.
		/// </summary>
		IEnumerable<string> GetUserStoredProcedures(DbConnectionDefinition connection);

		DataTable GetQuerySchema(String connectionString, String query, CommandType commandType);

		#region Administration

		bool UserHasPermissionsOnTables(int userId);

		IDataReader GetTablesAdministartionTree(int userId, Guid parentTableId);

		IDataReader GetWorkspacesWithTables(int userId);

		IDataReader GetTablesByWorkspace(int userId, Guid workspaceId);

		#endregion

        IDataReader GetProductInformation();

		/// <summary>
		/// Maps string keys to counts for the single workspace given.
		/// </summary>
		IDictionary<String, Int32> GetOpenInstancesCount(Guid workspaceId);
		IDataReader GetWorkflowVersionDetails(Guid workflowId);
    }
}
