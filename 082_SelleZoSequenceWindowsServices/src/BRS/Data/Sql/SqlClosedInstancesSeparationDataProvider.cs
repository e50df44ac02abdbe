/*
 * Data access for separating closed workflow instances: one stored procedure returns the ids of
 * closed instances for a given service count, mod value and page size, and another moves a single
 * instance, by id, to the closed tables. Provider, inherited from the base class, creates and runs
 * both commands.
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
using SelleZo.Sequence.WindowsServices.BRS;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public sealed class SqlClosedInstancesSeparationDataProvider : ClosedInstancesSeparationDataProvider
    {
        /// <summary>
        /// Reads all rows into a list before returning, so the reader and command are disposed
        /// before the caller iterates; no matching rows gives an empty list.
        /// </summary>
        public override IEnumerable<long> GetClosedWorkflowInstances(int numOfServices, int modValue, int pageSize)
        {
            List<long> workflowInstanceIdList = new List<long>();
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_GetClosedWorkflowInstances"))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                cmd.AddInParameter("@numOfServices", DbType.Int32, numOfServices);
                cmd.AddInParameter("@modValue", DbType.Int32, modValue);
                cmd.AddInParameter("@pageSize", DbType.Int32, pageSize);

                using (IDataReader dataReader = Provider.ExecuteReader(cmd))
                {
                    while (dataReader.Read())
                        workflowInstanceIdList.Add(dataReader.Get<long>("fldId"));
                }
            }

            return workflowInstanceIdList;
        }

        public override void MoveWorkflowInstanceToClosedTables(long workflowInstanceId)
        {
            // Unlike the read, this command keeps the timeout it was created with.
            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_MoveWorkflowInstanceToClosedTables"))
            {
                cmd.AddInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId);

                Provider.ExecuteNonQuery(cmd);
            }
        }

    }
}
