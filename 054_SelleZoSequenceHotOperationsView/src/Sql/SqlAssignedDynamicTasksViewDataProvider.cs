/*
 * Builds and runs stored-procedure calls for a task view keyed by team member: GetView returns one
 * page of rows as an open reader, and GetColumnValues returns one column's values for a filter
 * list. GetView picks one of three procedures from the settings' TeamId and board view type, while
 * GetColumnValues always uses a single column-values procedure. Both take the member from
 * TeamMemberId, falling back to UserId, turn the filter expression tree (and in GetView the sort
 * tree) into SQL text with visitors, and join propagation field names into a bracketed list
 * escaped by FixupDatabaseObjectName. Settings of another type give null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Data;
using SelleZo.Sequence.Views.Data.Sql;

namespace SelleZo.Sequence.HotOperations.Views.Data.Sql
{
    /// <summary>
    /// The class holds no fields, so each call depends only on its arguments.
    /// </summary>
    internal sealed class SqlAssignedDynamicTasksViewDataProvider : AssignedDynamicTasksViewDataProvider
    {
        internal override IDataReader GetView(ViewSettings settings)
        {
            IDataReader result = null;
            // Null settings or settings of another type make the cast null; then nothing runs and
            // null is returned.
            AssignedDynamicTasksViewSettings viewSettings = settings as AssignedDynamicTasksViewSettings;
            // Example: TeamMemberId null and UserId 42 give teamMemberId 42; TeamMemberId 7 gives
            // 7 whatever UserId is.
            if (viewSettings != null)
            {
                // for team viewer view assign Team Member ID
                int teamMemberId = viewSettings.TeamMemberId ?? viewSettings.UserId;
                // This name is only the default; the two checks below may replace it before
                // execution.
                DbCommand command = CreateCommandByCommandType(CommandType.StoredProcedure, "spHotOpsViews_AssignedDynamicTasksByTeamMember");
                // Get view title columns
                var propagationFields = viewSettings.PropagationFields;

                // A TeamId switches to the by-team procedure and is the only case that adds the
                // teamId parameter.
                if (viewSettings.TeamId != null)
                {
                    command.CommandText = "spHotOpsViews_AssignedDynamicTasksByTeamMemberByTeam";
                    command.AddInParameter("teamId", DbType.Int32, 4, viewSettings.TeamId.Value);
                }
                // Focused replaces the name whether or not TeamId was set, so with TeamId null and
                // Focused the focused procedure runs without a teamId parameter.
                if (viewSettings.AssignedDynamicTasksBoardViewType == AssignedDynamicTasksBoardViewType.Focused)
                {
                    command.CommandText = "spHotOpsViews_AssignedDynamicTasksByTeamMemberByTeamFocused";
                }
                command.AddInParameter("solutionId", DbType.Guid, 16, viewSettings.SolutionId);
                command.AddInParameter("rootGroupId", DbType.Int32, 4, viewSettings.RootGroupId);
                command.AddInParameter("masterWorkflowSpaceId", DbType.Guid, 16, viewSettings.MasterWorkflowSpaceId);
                command.AddInParameter("teamMemberId", DbType.Int32, 4, teamMemberId);
                command.AddInParameter("viewType", DbType.Byte, 1, viewSettings.AssignedDynamicTasksViewType);
                // Add sort fields
                if (viewSettings.SortExpression != null)
                {
                    StringBuilder sortFields = new StringBuilder();
                    SqlSortViewQueryVisitor visitor = new SqlSortViewQueryVisitor(sortFields);
                    // The visitor writes the sort text into sortFields; empty output adds no
                    // sortFields parameter.
                    viewSettings.SortExpression.Accept(visitor);
                    if (sortFields.Length > 0)
                    {
                        command.AddInParameter("sortFields", DbType.String, -1, sortFields.ToString());
                    }
                }
                if (propagationFields != null && propagationFields.Length > 0)
                {
                    // Null or empty names are skipped; "Region" and "A]B" give
                    // "pt.[Region],pt.[A]]B]", and a list with no usable names adds no parameter.
                    string propagationColumns = string.Join(",", propagationFields.Where(p => !string.IsNullOrEmpty(p.Name)).Select(p => string.Format("pt.[{0}]", FixupDatabaseObjectName(p.Name))).ToArray());
                    if (!string.IsNullOrEmpty(propagationColumns))
                    {
                        command.AddInParameter("propagationColumns", DbType.String, -1, propagationColumns);
                    }
                }
                // Add filter fields
                StringBuilder filterFields = new StringBuilder();
                if (viewSettings.FilterExpression != null)
                {
                    SqlFilterViewQueryVisitor visitor = new SqlFilterViewQueryVisitor(filterFields);
                    viewSettings.FilterExpression.Accept(visitor);
                }
                // Empty or whitespace-only filter output adds nothing; other output X is sent as
                // "WHERE\tX".
                if (filterFields.ToString().Trim() != string.Empty)
                {
                    command.AddInParameter("filterFields", DbType.String, -1, "WHERE\t" + filterFields.ToString());
                }
                // Page number and size go through unchanged, with no range check here.
                command.AddInParameter("pageNum", DbType.Int32, 4, viewSettings.PageNum);
                command.AddInParameter("pageSize", DbType.Int32, 4, viewSettings.PageSize);

                // The reader is returned undisposed, so the caller owns and must close it.
                result = Provider.ExecuteReader(command);
            }
            return result;
        }

        internal override List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            List<object> result = new List<object>();

            AssignedDynamicTasksViewSettings viewSettings = settings as AssignedDynamicTasksViewSettings;
            if (viewSettings != null)
            {
                // This procedure is used whatever TeamId or board view type is set, and no teamId
                // parameter is sent.
                DbCommand command = CreateCommandByCommandType(CommandType.StoredProcedure, "spHotOpsViews_AssignedDynamicTasksByTeamMemberColumnValues");

                // Get view title columns
                var propagationFields = viewSettings.PropagationFields;

                command.AddInParameter("solutionId", DbType.Guid, 16, viewSettings.SolutionId);
                command.AddInParameter("rootGroupId", DbType.Int32, 4, viewSettings.RootGroupId);
                command.AddInParameter("masterWorkflowSpaceId", DbType.Guid, 16, viewSettings.MasterWorkflowSpaceId);
                // The team member defaults to the current user when no TeamMemberId is given, as in GetView.
                command.AddInParameter("teamMemberId", DbType.Int32, 4, viewSettings.TeamMemberId ?? viewSettings.UserId);
                command.AddInParameter("viewType", DbType.Byte, 1, viewSettings.AssignedDynamicTasksViewType);
                // The column name is sent as a parameter value with declared size 250, not placed
                // into SQL text here.
                command.AddInParameter("columnName", DbType.String, 250, columnName);
                if (propagationFields != null && propagationFields.Length > 0)
                {
                    string propagationColumns = string.Join(",", propagationFields.Where(p => !string.IsNullOrEmpty(p.Name)).Select(p => string.Format("pt.[{0}]", FixupDatabaseObjectName(p.Name))).ToArray());
                    if (!string.IsNullOrEmpty(propagationColumns))
                    {
                        command.AddInParameter("propagationColumns", DbType.String, -1, propagationColumns);
                    }
                }
                // Add filter fields
                StringBuilder filterFields = new StringBuilder();
                if (viewSettings.FilterExpression != null)
                {
                    SqlFilterViewQueryVisitor visitor = new SqlFilterViewQueryVisitor(filterFields);
                    viewSettings.FilterExpression.Accept(visitor);
                }
                if (filterFields.ToString().Trim() != string.Empty)
                {
                    command.AddInParameter("filterFields", DbType.String, -1, "WHERE\t" + filterFields.ToString());
                }
                // Only pageSize is passed; there is no page number and no sort text.
                command.AddInParameter("pageSize", DbType.Int32, 4, viewSettings.PageSize);

                // Execute reader
                using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
                {
                    // The using block with CloseConnection closes the reader and its connection
                    // even on error; each row's first column is added, keeping any duplicates.
                    while (reader.Read())
                    {
                        result.Add(reader.Get<object>(0));
                    }
                }
            }
            return result;
        }

        #region Helper functions

        /// <summary>
        /// Helper function to try and prevent database object name injection
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string FixupDatabaseObjectName(string name)
        {
            // Null and empty names are returned unchanged.
            if (!string.IsNullOrEmpty(name))
            {
                // Doubling each ] keeps the name within the [ ] pair the callers add: "A]B"
                // becomes "A]]B", read by T-SQL as A]B.
                return name.Replace("]", "]]");
            }

            return name;
        }

        #endregion Helper functions
    }
}
