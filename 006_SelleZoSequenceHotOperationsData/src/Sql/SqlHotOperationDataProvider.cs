/*
 * Carries out each hot-operation request as a SQL Server stored-procedure call through the
 * inherited `Provider`. Most methods add scalar parameters and either execute without results,
 * read one scalar, or read rows. Collections of tasks, cases, groups or roles are first copied
 * into a `DataTable` and sent as a table-valued parameter, with `SqlDbType.Structured` and a
 * `TypeName` naming the server table type. Result rows become `ActionResult` objects through one
 * of two helpers. One reads the id from a `TaskId` column and the other from a `CaseId` column.
 * Each reader is drained into a `List` before the enclosing `using` blocks dispose it, so returned
 * sequences do not depend on an open connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Sql;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Data.Sql
{
    /// <summary>
    /// Sealed, with an internal constructor, so instances are created only inside this assembly.
    /// </summary>
    sealed class SqlHotOperationDataProvider : HotOperationDataProvider
    {
        internal SqlHotOperationDataProvider()
        {
        }

        /// <summary>
        /// Returns the single shared SQL retry-error policy instance rather than a new object per
        /// call.
        /// </summary>
        internal override IRetryErrorDetectionPolicy ErrorDetection
        {
            get
            {
                return SqlDbRetryErrorPolicy.Instance;
            }
        }

        internal override void AddDynamicTask(Guid solutionId, Activities.IDynamicTaskActivityExecutionResult executionResult)
        {
            // Sends the execution result's ids, due date, subject and effort as separate scalar
            // parameters. The subject is declared with a size of 256.
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_AddDynamicTask"))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("masterWorkflowInstanceId", DbType.Int64, executionResult.MasterWorkflowInstanceId);
                command.AddInParameter("activityInstanceId", DbType.Int64, executionResult.ActivityInstanceId);
                command.AddInParameter("dueDate", DbType.DateTime, executionResult.DueDate);
                command.AddInParameter("subject", DbType.String, 256, executionResult.Subject);
                command.AddInParameter("effort", DbType.Int32, executionResult.Effort);
                // A new dynamic task is always stored as pending.
                command.AddInParameter("status", DbType.Byte, (byte)DynamicTaskStatus.Pending);

                // Nothing is read back, so the caller gets no confirmation beyond the absence of
                // an exception.
                Provider.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// The activity instance id is sent under the parameter name `taskId`. Each returned row
        /// yields one `ActionResult` keyed by its `TaskId` and carrying a `Reason`.
        /// </summary>
        internal override IEnumerable<ActionResult> FetchTask(Guid solutionId, long activityInstanceId, int userId)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_FetchDynamicTasks"))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("taskId", DbType.Int64, activityInstanceId);
                command.AddInParameter("userId", DbType.Int32, userId);

                // `AddActionResult` reads every row into a list before the reader is disposed, so
                // the returned list stays usable after this method exits.
                using (var reader = Provider.ExecuteReader(command))
                {
                    return AddActionResult(reader);
                }
            }
        }

        /// <summary>
        /// Same shape as `ReturnTaskByUser`, but it calls the team-leader procedure and sends the
        /// user id as `teamLeaderId`.
        /// </summary>
        internal override IEnumerable<ActionResult> ReturnTaskByTeamLeader(Guid solutionId, long activityInstanceId, int teamLeaderUserId)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_ReturnDynamicTasksByTeamLeader"))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("taskId", DbType.Int64, activityInstanceId);
                command.AddInParameter("teamLeaderId", DbType.Int32, teamLeaderUserId);

                using (var reader = Provider.ExecuteReader(command))
                {
                    return AddActionResult(reader);
                }
            }
        }

        internal override IEnumerable<ActionResult> ReturnTaskByUser(Guid solutionId, long activityInstanceId, int userId)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_ReturnDynamicTasks"))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("taskId", DbType.Int64, activityInstanceId);
                command.AddInParameter("userId", DbType.Int32, userId);

                using (var reader = Provider.ExecuteReader(command))
                {
                    return AddActionResult(reader);
                }
            }
        }

        /// <summary>
        /// Builds one table row per (task, target group) pair. For example, two tasks and targets
        /// {5, 7} give four rows: each task paired with 5 and with 7, each keeping the task's
        /// `GroupId` as source. If `allocateTo` is null or empty, each task instead gets a single
        /// row with a null target.
        /// </summary>
        internal override IEnumerable<ActionResult> ReallocateTask(Guid solutionId, IEnumerable<TaskAllocation> tasksAllocation, IEnumerable<int> allocateTo, bool allocateAll)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_ReallocateDynamicTasks"))
            {
                DataTable reallocationTable = new DataTable("ReallocateDynamicTasks");
                // `TaskId` is an int column that rejects nulls. The two group columns allow null,
                // which is what the no-target rows rely on.
                DataColumn taskIdCol = new DataColumn("TaskId", typeof(int));
                taskIdCol.AllowDBNull = false;
                reallocationTable.Columns.Add(taskIdCol);
                reallocationTable.Columns.Add("SourceGroupId", typeof(int));
                reallocationTable.Columns.Add("TargetGroupId", typeof(int));

                foreach (TaskAllocation task in tasksAllocation)
                {
                    // The target list is tested again for every task. An empty `tasksAllocation`
                    // sends an empty table whatever the targets are.
                    if (allocateTo != null && allocateTo.Count() > 0)
                    {
                        foreach (int target in allocateTo)
                        {
                            DataRow allocateRow = reallocationTable.NewRow();
                            allocateRow["TaskId"] = task.TaskId;
                            allocateRow["SourceGroupId"] = task.GroupId;
                            allocateRow["TargetGroupId"] = target;
                            reallocationTable.Rows.Add(allocateRow);
                        }
                    }
                    else
                    {
                        DataRow deallocateRow = reallocationTable.NewRow();
                        deallocateRow["TaskId"] = task.TaskId;
                        deallocateRow["SourceGroupId"] = task.GroupId;
                        deallocateRow["TargetGroupId"] = DBNull.Value;
                        reallocationTable.Rows.Add(deallocateRow);
                    }
                }

                // Table-valued parameters are matched to the server type by column position. The
                // order TaskId, SourceGroupId, TargetGroupId must follow the column order of
                // `dbo.ReallocateDynamicTasks`.
                var reallocationDynamicTasksParam = new SqlParameter("@reallocateDynamicTasks", SqlDbType.Structured);
                reallocationDynamicTasksParam.TypeName = "dbo.ReallocateDynamicTasks";
                reallocationDynamicTasksParam.Value = reallocationTable;
                command.Parameters.Add(reallocationDynamicTasksParam);
                command.AddInParameter("@solutionId", DbType.Guid, solutionId);
                // The flag travels as `@reallocateAll`, separately from the table, so the
                // procedure receives it once for the whole batch.
                command.AddInParameter("@reallocateAll", DbType.Boolean, allocateAll);

                using (var reader = Provider.ExecuteReader(command))
                {
                    return AddActionResult(reader);
                }
            }
        }

        /// <summary>
        /// Works like `ReallocateTask`, but keyed by long case ids, with `SourceGroupId` always
        /// null. For example, three cases with no targets send three rows whose two group columns
        /// are both null.
        /// </summary>
        internal override IEnumerable<ActionResult> ReallocateCases(Guid solutionId, IEnumerable<long> cases, IEnumerable<int> allocateTo)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_ReallocateHotCases"))
            {
                DataTable reallocationTable = new DataTable("ReallocateHotCases");
                DataColumn caseIdCol = new DataColumn("CaseId", typeof(long));
                caseIdCol.AllowDBNull = false;
                reallocationTable.Columns.Add(caseIdCol);
                reallocationTable.Columns.Add("SourceGroupId", typeof(int));
                reallocationTable.Columns.Add("TargetGroupId", typeof(int));

                foreach (var caseInstance in cases)
                {
                    if (allocateTo != null && allocateTo.Count() > 0)
                    {
                        foreach (int target in allocateTo)
                        {
                            DataRow allocateRow = reallocationTable.NewRow();
                            allocateRow["CaseId"] = caseInstance;
                            allocateRow["SourceGroupId"] = DBNull.Value;
                            allocateRow["TargetGroupId"] = target;
                            reallocationTable.Rows.Add(allocateRow);
                        }
                    }
                    else
                    {
                        DataRow deallocateRow = reallocationTable.NewRow();
                        deallocateRow["CaseId"] = caseInstance;
                        deallocateRow["SourceGroupId"] = DBNull.Value;
                        deallocateRow["TargetGroupId"] = DBNull.Value;
                        reallocationTable.Rows.Add(deallocateRow);
                    }
                }

                var reallocationHotCasesParam = new SqlParameter("@reallocateHotCases", SqlDbType.Structured);
                reallocationHotCasesParam.TypeName = "dbo.ReallocateHotCases";
                reallocationHotCasesParam.Value = reallocationTable;
                command.Parameters.Add(reallocationHotCasesParam);
                command.AddInParameter("@solutionId", DbType.Guid, solutionId);

                using (var reader = Provider.ExecuteReader(command))
                {
                    // Uses the case helper, so each result's `Id` comes from the `CaseId` column
                    // instead of `TaskId`.
                    return AddActionResultForCases(reader);
                }
            }
        }

        /// <summary>
        /// Only the first role is used, and the user id is sent as 0. `First()` throws
        /// `InvalidOperationException` when `roles` is empty, so callers must pass at least one.
        /// </summary>
        internal override IEnumerable<ActionResult> ReassignTasksToRoles(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> roles)
        {
            return ReassignTasks(solutionId, groupId, caseTasks, roles.First(), 0);
        }

        /// <summary>
        /// Mirror of the role variant: the first user is used and the role id is sent as 0. An
        /// empty `users` sequence throws in `First()`.
        /// </summary>
        internal override IEnumerable<ActionResult> ReassignTasksToUsers(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> users)
        {
            return ReassignTasks(solutionId, groupId, caseTasks, 0, users.First());
        }

        /// <summary>
        /// Sends 0 for both role and user. The procedure receives the same task table with neither
        /// target set.
        /// </summary>
        internal override IEnumerable<ActionResult> ResetAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks)
        {
            return ReassignTasks(solutionId, groupId, caseTasks, 0, 0);
        }

        /// <summary>
        /// Sends the distinct target groups together with the master workflow instance, the root
        /// group and the override flag in one procedure call. Results are read through
        /// `AddActionResult`, so their ids come from a `TaskId` column.
        /// </summary>
        internal override IEnumerable<ActionResult> UpdateCaseAllocation(Guid solutionId, int rootResourceGroup, long masterWorkflowInstanceId, IEnumerable<int> groupsToAllocate, bool overrideExceptions)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_UpdatePlanExecutionResults"))
            {
                DataTable tasksTable = new DataTable("Groups");
                DataColumn groupIdColumn = new DataColumn("GroupId", typeof(int));
                groupIdColumn.AllowDBNull = false;
                tasksTable.Columns.Add(groupIdColumn);

                // Duplicates are dropped before building rows. For example, {3, 3, 8} produces
                // rows for 3 and 8 only, so the table type never receives the same group twice
                // from this call.
                ICollection<int> distinctGroupIds = groupsToAllocate.Distinct().ToList();
                foreach (var distinctGroupId in distinctGroupIds)
                {
                    DataRow row = tasksTable.NewRow();
                    row["GroupId"] = distinctGroupId;
                    tasksTable.Rows.Add(row);
                }

                var tasksAllocationParam = new SqlParameter("@groups", SqlDbType.Structured);
                tasksAllocationParam.TypeName = "dbo.HotOpsSolutionGroup";
                tasksAllocationParam.Value = tasksTable;
                command.Parameters.Add(tasksAllocationParam);
                command.AddInParameter("@solutionId", DbType.Guid, solutionId);
                command.AddInParameter("@masterWorkflowInstanceId", DbType.Int64, masterWorkflowInstanceId);
                command.AddInParameter("@rootResourceGroupId", DbType.Int32, rootResourceGroup);
                command.AddInParameter("@overrideExceptions", DbType.Boolean, overrideExceptions);

                using (var reader = Provider.ExecuteReader(command))
                {
                    return AddActionResult(reader);
                }
            }
        }

        /// <summary>
        /// Both outputs start as false, so a procedure that returns no row denies the return and
        /// reports no team-leader status.
        /// </summary>
        internal override bool CanReturnTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId, out bool asTeamLeader)
        {
            bool canReturn = false;
            asTeamLeader = false;

            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_CanReturnDynamicTask"))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("rootGroupId", DbType.Int32, rootGroupId);
                command.AddInParameter("taskId", DbType.Int64, activityInstanceId);
                command.AddInParameter("userId", DbType.Int32, userId);

                using (var reader = Provider.ExecuteReader(command))
                {
                    // Only the first row is read. Any further rows are ignored once the reader is
                    // disposed.
                    if (reader.Read())
                    {
                        canReturn = reader.Get<bool>("Result");
                        asTeamLeader = reader.Get<bool>("AsTeamLeader");
                    }
                }
            }

            return canReturn;
        }

        /// <summary>
        /// Relies on the procedure returning a bit in the first column of the first row. The value
        /// is unboxed directly to `bool`.
        /// </summary>
        internal override bool CanFetchTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId)
        {
            bool canFetch = false;

            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_CanFetchDynamicTask"))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("rootGroupId", DbType.Int32, rootGroupId);
                command.AddInParameter("taskId", DbType.Int64, activityInstanceId);
                command.AddInParameter("userId", DbType.Int32, userId);

                canFetch = (bool)Provider.ExecuteScalar(command);
            }
            return canFetch;
        }

        /// <summary>
        /// Updates a dynamic task's role names by task id alone; no solution id is sent.
        /// </summary>
        internal override void UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsDesign_UpdateDynamicTaskRoles"))
            {
                DataTable rolesTable = new DataTable("DynamicTaskRoles");
                rolesTable.Columns.Add("RoleName", typeof(string));
                // With an empty `roles` sequence the table has no rows but is still sent as
                // `@dynamicTaskRoles`. The procedure then receives an empty role set.
                if (roles.Count() > 0)
                {
                    foreach (string role in roles)
                    {
                        DataRow row = rolesTable.NewRow();
                        row["RoleName"] = role;
                        rolesTable.Rows.Add(row);
                    }
                }

                var tasksAllocationParam = new SqlParameter("@dynamicTaskRoles", SqlDbType.Structured);
                tasksAllocationParam.TypeName = "dbo.HotOpsDynamicTaskRoles";
                tasksAllocationParam.Value = rolesTable;
                command.AddInParameter("@dynamicTaskId", DbType.Guid, dynamicTaskId);
                command.Parameters.Add(tasksAllocationParam);

                this.Provider.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Returns null when the procedure yields no row. Otherwise only the first row is mapped.
        /// </summary>
        internal override ResourceGroupMetadata GetResourceGroupMetadata(Guid solutionId, int groupId, DateTime startDate, DateTime endDate)
        {
            ResourceGroupMetadata metadata = null;

            using (var command = Provider.CreateStoredProcCommand("spHotOpsCharts_GetTeamMetadata"))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("groupId", DbType.Int32, groupId);
                command.AddInParameter("startDate", DbType.DateTime, startDate);
                command.AddInParameter("endDate", DbType.DateTime, endDate);

                using (var reader = Provider.ExecuteReader(command))
                {
                    if (reader.Read())
                    {
                        metadata = new ResourceGroupMetadata();
                        // Column names differ from property names. OpenCasesEffort fills
                        // `SumOfCasesEffort`, OpenCasesCount fills `CountOfCases`, MonthlyHours
                        // fills `PeriodHours`, GroupCost fills `CostPerPerson`, and
                        // RemainingHoursInPeriod fills `RemainingPeriodHours`.
                        metadata.MonthlyCost = reader.Get<decimal>("MonthlyCost");
                        metadata.SumOfCasesEffort = reader.Get<int>("OpenCasesEffort");
                        metadata.CountOfCases = reader.Get<int>("OpenCasesCount");
                        metadata.PeriodHours = reader.Get<int>("MonthlyHours");
                        metadata.CostPerPerson = reader.Get<decimal>("GroupCost");
                        metadata.RemainingPeriodHours = reader.Get<int>("RemainingHoursInPeriod");
                    }
                }
            }

            return metadata;
        }

        /// <summary>
        /// Same parameters as the allocated-groups query. Only the procedure and the id column read
        /// back differ: `UserId` here, `GroupId` there.
        /// </summary>
        internal override IEnumerable<int> GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId)
        {
            return GetDynamicTaskIds("spHotOpsRT_GetDynamicTaskAssignees", "UserId", solutionId, groupId, masterWorkflowSpaceId, activityInstanceId);
        }

        internal override IEnumerable<int> GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId)
        {
            return GetDynamicTaskIds("spHotOpsRT_GetDynamicTaskAllocatedGroups", "GroupId", solutionId, groupId, masterWorkflowSpaceId, activityInstanceId);
        }

        /// <summary>
        /// Case ids are deduplicated before being sent, so the same case listed twice produces one
        /// row in `dbo.HotOpsCases`.
        /// </summary>
        internal override bool CanUpdateCases(Guid solutionId, int rootGroupId, IEnumerable<long> cases, int userId, string role)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_CanUpdateHotCases"))
            {
                DataTable casesTable = new DataTable("HotCases");
                DataColumn caseIdColumn = new DataColumn("CaseId", typeof(long));
                caseIdColumn.AllowDBNull = false;
                casesTable.Columns.Add(caseIdColumn);

                foreach (long caseId in cases.Distinct())
                {
                    DataRow row = casesTable.NewRow();
                    row["CaseId"] = caseId;
                    casesTable.Rows.Add(row);
                }

                var casesParam = new SqlParameter("@cases", SqlDbType.Structured);
                casesParam.TypeName = "dbo.HotOpsCases";
                casesParam.Value = casesTable;
                command.Parameters.Add(casesParam);
                command.AddInParameter("@solutionId", DbType.Guid, solutionId);
                command.AddInParameter("@rootGroupId", DbType.Int32, rootGroupId);
                command.AddInParameter("@userId", DbType.Int32, userId);
                // An empty role asks whether the user may update the cases as a member of their groups.
                command.AddInParameter("@role", DbType.String, 256, role ?? string.Empty);

                // Any scalar that is not a boxed `bool`, including null or `DBNull`, counts as
                // false, so a missing result denies the update.
                object result = Provider.ExecuteScalar(command);
                return result is bool && (bool)result;
            }
        }

        #region Private methods
        /// <summary>
        /// Shared by the role, user and reset operations. Callers pass 0 for whichever of role and
        /// user is not being set, and 0 for both when resetting.
        /// </summary>
        private IEnumerable<ActionResult> ReassignTasks(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, int roleId, int userId)
        {
            using (var command = Provider.CreateStoredProcCommand("spHotOpsRT_ReassignDynamicTasks"))
            {
                DataTable tasksTable = new DataTable("Tasks");
                DataColumn taskIdColumn = new DataColumn("TaskId", typeof(long));
                DataColumn caseIdColumn = new DataColumn("CaseId", typeof(long));
                taskIdColumn.AllowDBNull = false;
                caseIdColumn.AllowDBNull = false;
                // `CaseId` is added before `TaskId`. Structured parameters map columns by
                // position, so this order must match the column order of `dbo.DynamicTasks`.
                tasksTable.Columns.Add(caseIdColumn);
                tasksTable.Columns.Add(taskIdColumn);

                // The parameter is bound to the table before rows are added. The rows added in the
                // loop below are still sent, because the parameter refers to the same table
                // object.
                var tasksParam = new SqlParameter("tasks", SqlDbType.Structured);
                tasksParam.TypeName = "dbo.DynamicTasks";
                tasksParam.Value = tasksTable;

                foreach (CaseTask task in caseTasks)
                {
                    DataRow row = tasksTable.NewRow();
                    row["TaskId"] = task.TaskId;
                    row["CaseId"] = task.CaseId;
                    tasksTable.Rows.Add(row);
                }

                command.Parameters.Add(tasksParam);
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("groupId", DbType.Int32, groupId);
                command.AddInParameter("userId", DbType.Int32, userId);
                command.AddInParameter("roleId", DbType.Int32, roleId);

                using (var reader = Provider.ExecuteReader(command))
                {
                    return AddActionResult(reader);
                }
            }
        }

        /// <summary>
        /// Reads one id column of the rows a dynamic task's procedure returns (its assignees or
        /// the groups it is allocated to).
        /// </summary>
        private IEnumerable<int> GetDynamicTaskIds(string procedure, string column, Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId)
        {
            // Both callers supply the procedure name and the id column. The four scalar parameters
            // are the same for each.
            using (var command = Provider.CreateStoredProcCommand(procedure))
            {
                command.AddInParameter("solutionId", DbType.Guid, solutionId);
                command.AddInParameter("groupId", DbType.Int32, groupId);
                command.AddInParameter("masterWorkflowSpaceId", DbType.Guid, masterWorkflowSpaceId);
                command.AddInParameter("taskId", DbType.Int64, activityInstanceId);

                // Every row is copied into the list before the reader closes. A procedure that
                // returns no rows gives an empty list rather than null.
                List<int> ids = new List<int>();
                using (var reader = Provider.ExecuteReader(command))
                {
                    while (reader.Read())
                        ids.Add(reader.Get<int>(column));
                }
                return ids;
            }
        }

        /// <summary>
        /// Reads `TaskId` as a long and `Reason` as the `ActionResultReason` enum for every row. An
        /// empty result set yields an empty list.
        /// </summary>
        static IEnumerable<ActionResult> AddActionResult(IDataReader reader)
        {
            List<ActionResult> result = new List<ActionResult>();

            while (reader.Read())
            {
                ActionResult actionResult = new ActionResult();
                actionResult.Id = reader.Get<long>("TaskId");
                actionResult.Reason = reader.Get<ActionResult.ActionResultReason>("Reason");
                result.Add(actionResult);
            }

            return result;
        }

        /// <summary>
        /// Identical to `AddActionResult` except that the id is read from `CaseId`. It is used only
        /// by `ReallocateCases`.
        /// </summary>
        static IEnumerable<ActionResult> AddActionResultForCases(IDataReader reader)
        {
            List<ActionResult> result = new List<ActionResult>();

            while (reader.Read())
            {
                ActionResult actionResult = new ActionResult();
                actionResult.Id = reader.Get<long>("CaseId");
                actionResult.Reason = reader.Get<ActionResult.ActionResultReason>("Reason");
                result.Add(actionResult);
            }

            return result;
        }
        #endregion Private methods
    }
}
