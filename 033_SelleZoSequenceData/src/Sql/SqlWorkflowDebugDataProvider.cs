/*
 * Switches debug mode on or off for one workflow instance by running a single stored procedure
 * through the inherited Provider, with no result read back.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.Data.Sql
{
    internal sealed class SqlWorkflowDebugDataProvider : WorkflowDebugDataProvider
    {
        internal override void UpdateDebugMode(long workflowInstanceId, Boolean debugMode)
        {
            DbCommand mycmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDebug_UpdateDebugMode");

            mycmd.AddInParameter(
                "workflowInstanceId", 
                DbType.Int64, 
                workflowInstanceId);

            mycmd.AddInParameter(
                "debugMode",
                DbType.Boolean,
                debugMode);

            // No rows or count are read, so the caller is not told whether any instance matched
            // the id.
            Provider.ExecuteNonQuery(mycmd);

        }
    }
}
