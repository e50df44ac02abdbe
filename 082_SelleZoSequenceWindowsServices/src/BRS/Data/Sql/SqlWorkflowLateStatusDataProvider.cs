/*
 * Asks a stored procedure to update the late status of workflows for a given service count and mod
 * value; nothing is returned.
 */
using System;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public sealed class SqlWorkflowLateStatusDataProvider : WorkflowLateStatusDataProvider
    {
        public override void UpdateWorkflowLateStatus(int numOfServices, int modValue)
        {
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                "spBRS_UpdateWorkflowLateStatus"))
            {
                 // The configured database timeout replaces the command default.
                 cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@numOfServices", DbType.Int32, 4, numOfServices);
                cmd.AddInParameter("@modValue", DbType.Int32, 4, modValue);

                Provider.ExecuteNonQuery(cmd);
            }
        }
    }
}
