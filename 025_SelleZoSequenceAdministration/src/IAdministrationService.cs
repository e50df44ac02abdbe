/*
 * Defines the public administration contract and the result type for move operations.
 * IAdministrationService covers categories, workflow spaces, table metadata, lookup combos,
 * localized texts, system definitions and statistics. It returns raw IDataReader, DataSet or
 * string results rather than typed objects. Its members follow the internal
 * IAdministrationDataProvider closely, but the category and workflow queries take no administrator
 * or developer flags, GetGlobalSystemText takes no XML text, and the system-definition methods
 * appear only here.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Administration
{
	/// <summary>
	/// Explicit values keep each outcome's integer fixed when cast; Failure is the sole negative
	/// value and Success is zero.
	/// </summary>
	public enum MoveResult
	{
		Failure = -1,
		Success = 0,
		// The administration tree's: a name already taken where the item was moved to, and a move it doesn't make.
		NameConflict = 1,
		Unsupported = 2
	}

	public interface IAdministrationService
	{
		#region Category

		MoveResult MoveCategory(Guid categoryId, Guid newParentId);

		#endregion

		#region Workflow Space

		/// <summary>
		/// Needs the category the workflow space leaves as well as the one it joins, in line with
		/// the per-category add and delete methods below.
		/// </summary>
		MoveResult MoveWorkflowSpaceToCategory(Guid workflowSpaceId, Guid oldCategoryId, Guid newCategoryId);

		#endregion

		#region Standard

		#region General Data

		IDataReader GetStartPage(string culture);

		IDataReader GetFormatDate();

		string GetLanguageName(string language);

		/// <summary>
		/// Uses pageSize and pageNum paging, while GetCategorySubTree, GetAllWorkflowsDashboard and
		/// GetSolutions page by startIndex and count.
		/// </summary>
		IDataReader GetDataForFilteredCombo(string filterValue, string filterColumn, int colOrder,
                                            string tableName, int pageSize, int pageNum, string searchValue);

		IDataReader GetDataForCombo(int pageSize, int pageNum, string tableName, string columnName,
		                            string columnValue, string searchValue, int empId, int IactId);

		IDataReader GetStoredProcedures();

		IDataReader GetFunctions();

		IDataReader GetOrganizationRoles();

		/// <summary>
		/// The out modifier means callers receive a second result in xmlParameters besides the
		/// returned parameter collection.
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

		IDataReader GetTableFields(string tableName);

		IDataReader GetTableFields(string tableName, string culture);

		IDataReader GetTableFields(Guid tableId, string culture);

		IDataReader GetTableSearchableFields(string tableName);

		IDataReader GetTableSearchableFields(string tableName, string culture);

		IDataReader GetTableSearchableFields(Guid tableId, string culture);

		DataSet GetTableRows(string tableName, string culture, string searchCriteria, string dateFormat,
		                     string keyField);

		DataSet GetTableRows(Guid tableId, string tableName, string culture, string searchCriteria, string dateFormat, string keyField);

		DataSet GetEmployees(string searchCriteria);

		string[] GetTableName(Guid tableId, string culture);

		/// <summary>
		/// tableId is ref, so a value the caller passes in may come back changed.
		/// </summary>
		string[] GetTableName(string tableName, string culture, ref Guid tableId);

		string UpdateTableFields(string tableName, string tableAlias, string fieldsList, Guid tableId,
		                         string culture);

		string RemoveTableFields(string tableName, string fieldName);

		byte GetColumnType(string tableName, string columnName);

		#endregion

		#region Categories and WorkflowSpaces

		/// <summary>
		/// Two overloads: one takes a readOnly flag, the other pages by startIndex and count with a
		/// filter string.
		/// </summary>
		IDataReader GetCategorySubTree(int userId, Guid parentId, bool readOnly);

		IDataReader GetCategorySubTree(int userId, Guid parentId, int startIndex, int count, string filter);

		IDataReader GetAllWorkflows(int userId);

		IDataReader GetAllWorkflowsDashboard(int userId, int startIndex, int count, string filter);

		/// <summary>
		/// Same shape as the readOnly subtree overload, so both take the user, the parent node and
		/// the flag.
		/// </summary>
		IDataReader CheckAccessCategoriesAndWorkflows(int userId, System.Guid parentId, bool readOnly);


		IDataReader GetCategory(Guid id);

		void AddCategory(Guid id, string name, string description, Guid parentId, byte levelId);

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

		void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages, string culture, string pageName);

		string[] GetGlobalSystemText(string[] texts, string culture, string pageName);

		/// <summary>
		/// Add and update receive the whole ISystemDefinitionObject plus a tableId, while delete
		/// needs only the definition id and the tableId.
		/// </summary>
		void AddSystemDefinition(ISystemDefinitionObject systemDefinition, Guid tableId);

		void UpdateSystemDefinition(ISystemDefinitionObject systemDefinition, Guid tableId);

		void DeleteSystemDefinition(Guid id, Guid tableId);

		#endregion

		#region Statistics

		IDataReader GetAggregateFunctions();

		void ValidateStatisticExpression(Guid workflowId, string expression);

		#endregion


		IDataReader GetMenu(int pageNumber, string culture);
	}
}
