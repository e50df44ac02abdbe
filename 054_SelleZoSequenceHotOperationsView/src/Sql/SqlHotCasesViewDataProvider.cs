/*
 * Builds and runs stored-procedure calls for the hot-cases view, returning either a page of rows
 * or the values found in one column. Each method does nothing unless the settings are a
 * HotCasesViewSettings. It then chooses the aggregated or plain procedure from the Aggregated flag
 * and passes the solution, group and master workspace identifiers with the view type and status
 * strings. Sort and filter expression trees are turned into SQL fragments by visitors, and
 * propagation fields are joined into an escaped pt.[...] column list. GetView leaves its reader
 * open for the caller, while GetColumnValues reads every row into a list before disposing the
 * reader and its connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Data.Sql;

namespace SelleZo.Sequence.HotOperations.Views.Data.Sql
{
    /// <summary>
    /// Subclass of HotCasesViewDataProvider; its commands are made with the inherited
    /// CreateCommandByCommandType and executed through the inherited Provider.
    /// </summary>
    internal sealed class SqlHotCasesViewDataProvider : HotCasesViewDataProvider
    {

        /// <summary>
        /// Yields null for settings of any other type; otherwise the open reader is returned and
        /// must be closed by the caller.
        /// </summary>
        internal override IDataReader GetView(ViewSettings settings)
        {
            IDataReader reader = null;
            HotCasesViewSettings hotCasesViewSettings = settings as HotCasesViewSettings;
            if (hotCasesViewSettings != null)
            {
                // The same Aggregated flag decides the procedure name and, further down, whether
                // manyGroupsRs is added.
                DbCommand cmd = CreateCommandByCommandType(CommandType.StoredProcedure,
                                                           hotCasesViewSettings.Aggregated
                                                               ? "spHotOpsViews_AggregatedHotCases"
                                                               : "spHotOpsViews_HotCases");

                WorkflowVariable[] propagationFields = hotCasesViewSettings.PropagationFields;

                cmd.AddInParameter("solutionId", DbType.Guid,
                                   hotCasesViewSettings.SolutionId);

                // The group id is read from the settings member groupId and sent as Int32 in both
                // methods of this class.
                cmd.AddInParameter("groupId", DbType.Int32, hotCasesViewSettings.groupId);

                cmd.AddInParameter("masterWorkflowSpaceId", DbType.Guid, hotCasesViewSettings.MasterWorkflowSpaceId);

                cmd.AddInParameter("viewType", DbType.Byte, hotCasesViewSettings.HotCasesViewType);

                cmd.AddInParameter("pendingRs", DbType.String, hotCasesViewSettings.PendingRs);

                cmd.AddInParameter("inprocessRs", DbType.String, hotCasesViewSettings.InProcessRs);

                cmd.AddInParameter("doneRs", DbType.String, hotCasesViewSettings.DoneRs);

                if (hotCasesViewSettings.Aggregated)
                {
                    cmd.AddInParameter("manyGroupsRs", DbType.String, hotCasesViewSettings.ManyGroupsRs);
                }

                // A sort expression that renders to no text leaves sortFields out entirely instead
                // of passing an empty string.
                if (hotCasesViewSettings.SortExpression != null)
                {
                    StringBuilder sortExpressionBuilder = new StringBuilder();
                    hotCasesViewSettings.SortExpression.Accept(new SqlSortViewQueryVisitor(sortExpressionBuilder));
                    if (sortExpressionBuilder.Length > 0)
                    {
                        cmd.AddInParameter("sortFields", DbType.String, -1, sortExpressionBuilder.ToString());
                    }
                }

                // Names that are null or empty are skipped; the rest are quoted with closing
                // brackets doubled, so "Owner" and "x]" produce "pt.[Owner],pt.[x]]]".
                if (propagationFields != null && propagationFields.Length > 0)
                {
                    string propagationColumns = string.Join(",",
                        propagationFields.Where(
                            p =>
                            !string.IsNullOrEmpty(p.Name)).Select(
                            p =>
                            string.Concat("pt.[", FixupDatabaseObjectName(p.Name),
                                          "]")).ToArray());

                    // An empty join result, when every name was skipped, means the parameter is
                    // not added.
                    if (!string.IsNullOrEmpty(propagationColumns))
                    {
                        cmd.AddInParameter("propagationColumns", DbType.String, -1, propagationColumns);
                    }
                }

                // Creating the builder before the null check lets one trimmed-emptiness test
                // handle both an absent filter and a visitor that emitted only whitespace.
                StringBuilder filterExpressionBuilder = new StringBuilder();
                if (hotCasesViewSettings.FilterExpression != null)
                {
                    SqlFilterViewQueryVisitor visitor = new SqlFilterViewQueryVisitor(filterExpressionBuilder);
                    hotCasesViewSettings.FilterExpression.Accept(visitor);
                }
                // Non-blank visitor output is prefixed with "WHERE" and a tab before it is sent,
                // so the visitor must write only the condition itself.
                if (!string.Equals(filterExpressionBuilder.ToString().Trim(), string.Empty))
                {
                    cmd.AddInParameter("filterFields", DbType.String, -1,
                                       string.Concat("WHERE\t",
                                                     filterExpressionBuilder.ToString()));
                }

                // Paging values pass through unchecked from the base settings.
                cmd.AddInParameter("pageNum", DbType.Int32, 4, settings.PageNum);
                cmd.AddInParameter("pageSize", DbType.Int32, 4, settings.PageSize);

                reader = Provider.ExecuteReader(cmd);
            }
            return reader;
        }

        /// <summary>
        /// Returns an empty list when settings is not a HotCasesViewSettings. This method sends the
        /// same status strings as GetView, and manyGroupsRs when aggregated, plus columnName (size
        /// 250) and pageSize, but no sortFields or pageNum.
        /// </summary>
        internal override List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            List<object> columnValues = new List<object>();
            HotCasesViewSettings hotCasesViewSettings = settings as HotCasesViewSettings;
            if (hotCasesViewSettings != null)
            {
                DbCommand cmd = CreateCommandByCommandType(CommandType.StoredProcedure,
                                                           hotCasesViewSettings.Aggregated
                                                               ? "spHotOpsViews_AggregatedHotCasesColumnValues"
                                                               : "spHotOpsViews_HotCasesColumnValues");

                WorkflowVariable[] propagationFields = hotCasesViewSettings.PropagationFields;

                cmd.AddInParameter("solutionId", DbType.Guid, hotCasesViewSettings.SolutionId);

                cmd.AddInParameter("groupId", DbType.Int32, hotCasesViewSettings.groupId);

                cmd.AddInParameter("masterWorkflowSpaceId", DbType.Guid, hotCasesViewSettings.MasterWorkflowSpaceId);

                cmd.AddInParameter("viewType", DbType.Byte, hotCasesViewSettings.HotCasesViewType);

                cmd.AddInParameter("columnName", DbType.String, 250, columnName);

                cmd.AddInParameter("pendingRs", DbType.String, hotCasesViewSettings.PendingRs);

                cmd.AddInParameter("inprocessRs", DbType.String, hotCasesViewSettings.InProcessRs);

                cmd.AddInParameter("doneRs", DbType.String, hotCasesViewSettings.DoneRs);

                if (hotCasesViewSettings.Aggregated)
                {
                    cmd.AddInParameter("manyGroupsRs", DbType.String, hotCasesViewSettings.ManyGroupsRs);
                }

                if (propagationFields != null && propagationFields.Length > 0)
                {
                    string propagationColumns = string.Join(",",
                        propagationFields.Where(
                            p =>
                            !string.IsNullOrEmpty(p.Name)).Select(
                            p =>
                            string.Concat("pt.[", FixupDatabaseObjectName(p.Name),
                                          "]")).ToArray());

                    if (!string.IsNullOrEmpty(propagationColumns))
                    {
                        cmd.AddInParameter("propagationColumns", DbType.String, -1, propagationColumns);
                    }
                }

                StringBuilder filterExpressionBuilder = new StringBuilder();
                if (hotCasesViewSettings.FilterExpression != null)
                {
                    SqlFilterViewQueryVisitor visitor = new SqlFilterViewQueryVisitor(filterExpressionBuilder);
                    hotCasesViewSettings.FilterExpression.Accept(visitor);
                }
                if (!string.Equals(filterExpressionBuilder.ToString().Trim(), string.Empty))
                {
                    cmd.AddInParameter("filterFields", DbType.String, -1,
                                       string.Concat("WHERE\t",
                                                     filterExpressionBuilder.ToString()));
                }

                cmd.AddInParameter("pageSize", DbType.Int32, 4, settings.PageSize);

                // Because of CommandBehavior.CloseConnection, leaving the using block closes the
                // connection as well as the reader; only column 0 of each row is kept.
                using (IDataReader reader = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        columnValues.Add(reader.Get<object>(0));
                    }
                }
            }
            return columnValues;
        }

        /// <summary>
        /// Doubling ']' keeps a name intact inside square brackets, so "a]b" becomes "a]]b"; null
        /// or empty names come back unchanged.
        /// </summary>
        private static string FixupDatabaseObjectName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name.Replace("]", "]]");
            }
            return name;
        }
    }
}
