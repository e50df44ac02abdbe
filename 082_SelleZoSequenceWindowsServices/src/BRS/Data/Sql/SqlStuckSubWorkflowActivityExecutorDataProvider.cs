/*
 * Fetches the ids of sub-workflow activity instances that a stored procedure reports as stuck, for
 * a service count, mod value and page size, through a protected override of the base class.
 */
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
    internal sealed class SqlStuckSubWorkflowActivityExecutorDataProvider : StuckSubWorkflowActivityExecutorDataProvider
    {
        /// <summary>
        /// Collects every id into a list before returning, so the database reader is closed before
        /// the caller handles any id; no rows gives an empty list.
        /// </summary>
        protected override IEnumerable<long> GetActivityInstanceIds(int numOfServices, int modValue, int pageSize)
        {
            List<long> activityInstanceIDList = new List<long>();
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_GetStuckSubWorkflowActivityInstances"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                // Service count, mod value and page size go to the procedure unchanged.
                cmd.AddInParameter("@numOfServices", DbType.Int32, numOfServices);
                cmd.AddInParameter("@modValue", DbType.Int32, modValue);
                cmd.AddInParameter("@pageSize", DbType.Int32, pageSize);
                
                using (IDataReader dataReader = Provider.ExecuteReader(cmd))
                {
                    while (dataReader.Read())
                        activityInstanceIDList.Add(dataReader.Get<long>("fldId"));
                }
            }

            return activityInstanceIDList;
        }
    }
}
