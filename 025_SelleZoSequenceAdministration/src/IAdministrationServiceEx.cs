/*
 * Declares the public extended administration contract: building ad hoc commands, listing user
 * stored procedures, reading query schemas, browsing administrable tables per workspace, and
 * fetching product and instance data. Connection-aware members come as overloads: one with no
 * connection argument and one taking a connection name. GetUserStoredProcedures also has a third
 * overload taking a DbConnectionDefinition.
 */
using System;
using System.Data;
using System.Collections.Generic;

using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Administration
{
	public interface IAdministrationServiceEx
	{
		System.Data.Common.DbCommand BuildCommand(String commandText, CommandType commandType);

		System.Data.Common.DbCommand BuildCommand(string connectionName, String commandText, CommandType commandType);

		IDataReader GetUserStoredProcedures();

		IEnumerable<string> GetUserStoredProcedures(String connectionName);

		IEnumerable<string> GetUserStoredProcedures(DbConnectionDefinition connection);

		DataTable GetQuerySchema(String query, CommandType commandType);

		DataTable GetQuerySchema(string connectionName,String query, CommandType commandType);

		#region Administration

		bool UserHasPermissionsOnTables(int userId);

		IDataReader GetTablesAdministartionTree(int userId, System.Guid parentTableId);

		IDataReader GetWorkspacesWithTables(int userId);

		IDataReader GetTablesByWorkspace(int userId, System.Guid workspaceId);

		#endregion

		IDataReader GetProductInformation();

		IDictionary<String, Int32> GetOpenInstancesCount(Guid workspaceId);

		IDataReader GetWorkflowVersionDetails(Guid workflowId);
	}
}
