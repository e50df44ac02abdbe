/*
 * Redirect data access: it selects the ids of workflow instances the procedure reports as
 * auto-redirectable for a service count and mod value, reads and writes a per-instance
 * last-redirect time, and checks through inline SQL whether an enabled redirect job exists. All
 * calls use the inherited Provider with the configured command timeout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Processes.Activities;
using SelleZo.Sequence.Processes.Iterators;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public class SqlRedirectDataProvider : RedirectDataProvider
    {
        /// <summary>
        /// An iterator: nothing executes until the caller starts enumerating, and the command and
        /// reader stay open while the caller loops, closing when enumeration ends or the enumerator
        /// is disposed. All six arguments go to the procedure unchanged.
        /// </summary>
        public override IEnumerable<long> SelectWorkflowInstances(int numOfServices, int modValue, int pageSize, long lastWorkflowInstanceId, DateTime lastRedirectDate, DateTime currentRedirectDate)
        {
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_GetAutoRedirectableWorkflowInstances"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@numOfServices", DbType.Int32, numOfServices);
                cmd.AddInParameter("@modValue", DbType.Int32, modValue);
                cmd.AddInParameter("@pageSize", DbType.Int32, pageSize);
                cmd.AddInParameter("@lastWorkflowInstanceId", DbType.Int64, lastWorkflowInstanceId);
                cmd.AddInParameter("@lastRedirectDate", DbType.DateTime, lastRedirectDate);
                cmd.AddInParameter("@currentRedirectDate", DbType.DateTime, currentRedirectDate);

                using (IDataReader dr = Provider.ExecuteReader(cmd))
                {
                    while (dr.Read())
                        yield return dr.Get<long>("fldIWfId");
                }
            }
        }

        public override DateTime GetLastRedirectAt(Guid instanceId)
        {
            // Fallback returned when the procedure yields no row or a null value: 1 January 1970,
            // so callers always get a date to compare against.
            var lastRedirectAt = new DateTime(1970, 1, 1);
            const string commandText = "spBRS_GetBRSInstanceLastRedirectAt";

            using (var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, commandText))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
                cmd.AddInParameter("@instanceId", DbType.Guid, instanceId);

                var value = Provider.ExecuteScalar(cmd);

                if (value != null && !DBNull.Value.Equals(value))
                {
                    // A direct cast: when a value is present it must be a DateTime, otherwise an
                    // InvalidCastException escapes.
                    lastRedirectAt = (DateTime)value;
                }
            }

            return lastRedirectAt;
        }

        /// <summary>
        /// Stores the given time as the instance's last redirect; GetLastRedirectAt reads it back.
        /// </summary>
        public override void UpdateLastRedirectAt(Guid instanceId, DateTime lastRedirectAt)
        {
            const string commandText = "spBRS_UpdateBRSInstanceLastRedirectAt";

            using (var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, commandText))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
                cmd.AddInParameter("@instanceId", DbType.Guid, instanceId);
                cmd.AddInParameter("@lastRedirectAt", DbType.DateTime, lastRedirectAt);

                Provider.ExecuteNonQuery(cmd);
            }
        }

        internal override bool CheckIfRedirectJobIsEnabled()
        {
            const string commandText = @"
DECLARE @exists bit = 0

SELECT	TOP 1 @exists = CAST(1 AS bit)
FROM	tblJobs
WHERE	fldCommandXml.value('declare namespace sellezo=""http://schemas.sellezo.com/sequence/jobs/2014/12"";
                      declare namespace a=""http://schemas.datacontract.org/2004/07/SelleZo.Sequence.Jobs.WorkflowRedirect"";
                      declare namespace i=""http://www.w3.org/2001/XMLSchema-instance"";
                      (/sellezo:Command/@i:type)[1]', 'nvarchar(500)') = N'a:RedirectCommand'
			AND fldSettingsXml.value('declare namespace sellezo=""http://schemas.sellezo.com/sequence/jobs/2014/12"";                      
                      (/sellezo:Settings/sellezo:Enabled)[1]', 'bit') = 1

SELECT	@exists AS JobExists";

            using (var cmd = Provider.CreateCommandByCommandType(CommandType.Text, commandText))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
                return (bool)Provider.ExecuteScalar(cmd);
            }
        }
    }
}
