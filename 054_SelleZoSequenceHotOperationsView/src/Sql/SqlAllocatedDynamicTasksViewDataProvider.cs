/*
 * Builds and runs stored-procedure calls for a task view keyed by team leader: GetView returns one
 * page of rows as an open reader, and GetColumnValues returns the values of one column for a
 * filter list. Both copy ids and the view type from AllocatedDynamicTasksViewSettings into
 * parameters, turn the settings' filter expression tree (and, in GetView, the sort tree) into SQL
 * text with visitors, and join propagation field names into a bracketed column list escaped by
 * FixupDatabaseObjectName. Optional text parameters are added only when they have content, and
 * settings of another type make GetView return null and GetColumnValues an empty list.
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
    /// The class holds no fields, so each call builds a fresh command from its settings alone.
    /// </summary>
    internal sealed class SqlAllocatedDynamicTasksViewDataProvider : AllocatedDynamicTasksViewDataProvider
    {
        internal override IDataReader GetView(ViewSettings settings)
        {
            IDataReader result = null;
            // The as cast yields null both for null settings and for settings of another type;
            // then no command is built and null is returned.
            AllocatedDynamicTasksViewSettings viewSettings = settings as AllocatedDynamicTasksViewSettings;
            if (viewSettings != null)
            {
                DbCommand command = CreateCommandByCommandType(CommandType.StoredProcedure, "spHotOpsViews_AllocatedDynamicTasksByTeamLeader");
                // Get view title columns
                var propagationFields = viewSettings.PropagationFields;

                command.AddInParameter("solutionId", DbType.Guid, 16, viewSettings.SolutionId);
                command.AddInParameter("groupId", DbType.Int32, 4, viewSettings.groupId);
                command.AddInParameter("masterWorkflowSpaceId", DbType.Guid, 16, viewSettings.MasterWorkflowSpaceId);
                // The team leader id is the settings' UserId, not a separate property.
                command.AddInParameter("teamLeaderId", DbType.Int32, 4, viewSettings.UserId);
                command.AddInParameter("viewType", DbType.Byte, 1, viewSettings.AllocatedDynamicTasksViewType);
                // Add sort fields
                if (viewSettings.SortExpression != null)
                {
                    StringBuilder sortFields = new StringBuilder();
                    SqlSortViewQueryVisitor visitor = new SqlSortViewQueryVisitor(sortFields);
                    // The visitor appends the sort text into sortFields; if it writes nothing, the
                    // sortFields parameter is left out.
                    viewSettings.SortExpression.Accept(visitor);
                    if (sortFields.Length > 0)
                    {
                        command.AddInParameter("sortFields", DbType.String, -1, sortFields.ToString());
                    }
                }
                if (propagationFields != null && propagationFields.Length > 0)
                {
                    // Entries with a null or empty Name are skipped; for names "Region", "" and
                    // "A]B" the result is "pt.[Region],pt.[A]]B]". If every name is skipped, the
                    // string is empty and the parameter is left out.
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
                // Filter output that is empty or only whitespace adds no parameter; other output X
                // is sent as "WHERE\tX", so the procedure receives the whole clause including its
                // keyword.
                if (filterFields.ToString().Trim() != string.Empty)
                {
                    command.AddInParameter("filterFields", DbType.String, -1, "WHERE\t" + filterFields.ToString());
                }
                // Page number and size are passed as given, with no range check here.
                command.AddInParameter("pageNum", DbType.Int32, 4, viewSettings.PageNum);
                command.AddInParameter("pageSize", DbType.Int32, 4, viewSettings.PageSize);

                // The reader is returned undisposed, so the caller owns it and must close it.
                result = Provider.ExecuteReader(command);
            }
            return result;
        }

        internal override List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            List<object> result = new List<object>();

            AllocatedDynamicTasksViewSettings viewSettings = settings as AllocatedDynamicTasksViewSettings;
            if (viewSettings != null)
            {
                // The column-values procedure gets the same identity, propagation and filter
                // parameters as GetView, plus columnName, but no sort text and no page number.
                DbCommand command = CreateCommandByCommandType(CommandType.StoredProcedure, "spHotOpsViews_AllocatedDynamicTasksByTeamLeaderColumnValues");

                // Get view title columns
                var propagationFields = viewSettings.PropagationFields;

                command.AddInParameter("solutionId", DbType.Guid, 16, viewSettings.SolutionId);
                command.AddInParameter("groupId", DbType.Int32, 4, viewSettings.groupId);
                command.AddInParameter("masterWorkflowSpaceId", DbType.Guid, 16, viewSettings.MasterWorkflowSpaceId);
                command.AddInParameter("teamLeaderId", DbType.Int32, 4, viewSettings.UserId);
                command.AddInParameter("viewType", DbType.Byte, 1, viewSettings.AllocatedDynamicTasksViewType);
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
                // Only pageSize is passed here.
                command.AddInParameter("pageSize", DbType.Int32, 4, viewSettings.PageSize);

                // Execute reader
                using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
                {
                    // The using block with CloseConnection closes the reader and its connection
                    // once reading ends or throws; each row's first column is added, so duplicates
                    // from the procedure are kept.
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
                // Doubling each ] keeps the name inside the one bracket pair the callers wrap
                // around it: "A]B" becomes "A]]B", which T-SQL reads inside [ ] as A]B.
                return name.Replace("]", "]]");
            }

            return name;
        }

        #endregion Helper functions
    }
}
