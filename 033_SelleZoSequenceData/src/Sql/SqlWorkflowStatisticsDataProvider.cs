using System;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Activities.DataStatistics;

namespace SelleZo.Sequence.Data.Sql
{
    /// <summary>
    /// In charge of build SQL queries by system's processes statistics.
    /// </summary>
    internal sealed class SqlWorkflowStatisticsDataProvider : WorkflowStatisticsDataProvider
    {
        /// <summary>
        /// Runs the given text query with the workflow id and statistics name bound as parameters,
        /// so the query text must reference both parameter names.
        /// </summary>
        internal override double ExecuteStatisticsQuery(Guid workflowId, string statisticsName, string query)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.Text, query);

            cmd.AddInParameter("workflowId", DbType.Guid, workflowId);
            cmd.AddInParameter("statisticsName", DbType.String, statisticsName);

            object result = Provider.ExecuteScalar(cmd);
            // A query that returns no row or a NULL result is reported as 0.0 rather than failing.
            if (result == null || DBNull.Value.Equals(result))
            {
                result = 0.0;
            }

            // The scalar is converted, so a decimal or integer result is accepted as well as a double.
            return Convert.ToDouble(result);
        }
    }
}
