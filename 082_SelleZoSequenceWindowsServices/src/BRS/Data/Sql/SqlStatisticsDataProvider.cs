/*
 * Runs the statistics calculation procedure for one statistic item, passing the id of the workflow
 * two parent levels above it, the item's expression and its name.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.WindowsServices.BRS;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public class SqlStatisticsDataProvider : StatisticsDataProvider
    {
        public override void CalculateStatistics(WorkflowStatisticItem statistic)
        {
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_CalculateStatistics"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                // The grandparent is cast to Workflow; if the item is not nested two levels under
                // a Workflow, the cast throws before the command executes.
                cmd.AddInParameter("@workflowId", DbType.Guid, ((Workflow)statistic.Parent.Parent).Id);
                cmd.AddInParameter("@Expression", DbType.String, statistic.Expression);
                cmd.AddInParameter("@statisticsName", DbType.String, statistic.Name);

                Provider.ExecuteNonQuery(cmd);
            }
        }
    }
}
