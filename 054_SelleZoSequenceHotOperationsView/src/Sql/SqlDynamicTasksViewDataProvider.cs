/*
 * Builds and runs stored-procedure calls that read the dynamic-tasks view, returning either one
 * page of rows or the values of a single column. Both methods accept base ViewSettings and act
 * only when the object is a DynamicTasksViewSettings. The Aggregated flag picks the aggregated or
 * the plain procedure. The settings become parameters: identifiers and view type go in directly,
 * sort and filter expression trees are rendered to SQL text through visitors, and propagation
 * fields are joined into a bracket-quoted column list escaped by FixupDatabaseObjectName. GetView
 * hands back the open reader, while GetColumnValues drains its reader into a list and disposes it.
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
    /// Subclass of DynamicTasksViewDataProvider that builds and runs its commands through the
    /// inherited CreateCommandByCommandType and Provider members.
    /// </summary>
    internal sealed class SqlDynamicTasksViewDataProvider : DynamicTasksViewDataProvider
    {

        /// <summary>
        /// Returns null when settings is not a DynamicTasksViewSettings; otherwise the reader is
        /// returned still open, so closing it is up to the caller.
        /// </summary>
        internal override IDataReader GetView(ViewSettings settings)
        {
            IDataReader reader = null;
            DynamicTasksViewSettings dynamicTasksViewSettings = settings as DynamicTasksViewSettings;
            if (dynamicTasksViewSettings != null)
            {
                // The Aggregated flag selects both the procedure name here and whether
                // manyGroupsRs is added a few steps below.
                DbCommand cmd = CreateCommandByCommandType(CommandType.StoredProcedure,
                                                           dynamicTasksViewSettings.Aggregated
                                                               ? "spHotOpsViews_AggregatedDynamicTasks"
                                                               : "spHotOpsViews_DynamicTasks");

                WorkflowVariable[] propagationFields = dynamicTasksViewSettings.PropagationFields;

                cmd.AddInParameter("solutionId", DbType.Guid,
                                   dynamicTasksViewSettings.SolutionId);

                cmd.AddInParameter("masterWorkflowSpaceId", DbType.Guid, dynamicTasksViewSettings.MasterWorkflowSpaceId);

                cmd.AddInParameter("viewType", DbType.Byte, dynamicTasksViewSettings.DynamicTasksViewType);

                cmd.AddInParameter("pendingRs", DbType.String, dynamicTasksViewSettings.PendingRs);

                cmd.AddInParameter("inprocessRs", DbType.String, dynamicTasksViewSettings.InProcessRs);

                cmd.AddInParameter("doneRs", DbType.String, dynamicTasksViewSettings.DoneRs);

                if (dynamicTasksViewSettings.Aggregated)
                {
                    cmd.AddInParameter("manyGroupsRs", DbType.String, dynamicTasksViewSettings.ManyGroupsRs);
                }

                // The sort visitor appends to the builder; if it appends nothing, sortFields is
                // left out rather than sent as empty text.
                if (dynamicTasksViewSettings.SortExpression != null)
                {
                    StringBuilder sortExpressionBuilder = new StringBuilder();
                    dynamicTasksViewSettings.SortExpression.Accept(new SqlSortViewQueryVisitor(sortExpressionBuilder));
                    if (sortExpressionBuilder.Length > 0)
                    {
                        cmd.AddInParameter("sortFields", DbType.String, -1, sortExpressionBuilder.ToString());
                    }
                }

                // Fields with a null or empty Name are dropped, and each remaining name becomes
                // pt.[name] with closing brackets doubled; for example names "Region" and "a]b"
                // give "pt.[Region],pt.[a]]b]".
                if (propagationFields != null && propagationFields.Length > 0)
                {
                    string propagationColumns = string.Join(",",
                        propagationFields.Where(
                            p =>
                            !string.IsNullOrEmpty(p.Name)).Select(
                            p =>
                            string.Concat("pt.[", FixupDatabaseObjectName(p.Name),
                                          "]")).ToArray());

                    // If every field was dropped, the joined string is empty and the parameter is
                    // not added at all.
                    if (!string.IsNullOrEmpty(propagationColumns))
                    {
                        cmd.AddInParameter("propagationColumns", DbType.String, -1, propagationColumns);
                    }
                }

                // The builder is created even when there is no filter, so the single emptiness
                // test below covers both a missing filter and a visitor that wrote only
                // whitespace.
                StringBuilder filterExpressionBuilder = new StringBuilder();
                if (dynamicTasksViewSettings.FilterExpression != null)
                {
                    SqlFilterViewQueryVisitor visitor = new SqlFilterViewQueryVisitor(filterExpressionBuilder);
                    dynamicTasksViewSettings.FilterExpression.Accept(visitor);
                }
                // Text that is empty after trimming is not sent; otherwise the visitor output gets
                // "WHERE" and a tab in front, so the visitor itself has to produce only the
                // condition.
                if (!string.Equals(filterExpressionBuilder.ToString().Trim(), string.Empty))
                {
                    cmd.AddInParameter("filterFields", DbType.String, -1,
                                       string.Concat("WHERE\t",
                                                     filterExpressionBuilder.ToString()));
                }

                // Page number and size are taken from the base settings as they are; nothing here
                // checks their range, so zero or negative values reach the procedure unchanged.
                cmd.AddInParameter("pageNum", DbType.Int32, 4, settings.PageNum);
                cmd.AddInParameter("pageSize", DbType.Int32, 4, settings.PageSize);
                
                reader = Provider.ExecuteReader(cmd);
            }
            return reader;
        }

        /// <summary>
        /// Returns an empty list when settings is not a DynamicTasksViewSettings. Unlike GetView it
        /// sends columnName (size 250) and pageSize, but no pageNum, sortFields or status strings.
        /// </summary>
        internal override List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            List<object> columnValues = new List<object>();
            DynamicTasksViewSettings dynamicTasksViewSettings = settings as DynamicTasksViewSettings;
            if (dynamicTasksViewSettings != null)
            {
                DbCommand cmd = CreateCommandByCommandType(CommandType.StoredProcedure,
                                                           dynamicTasksViewSettings.Aggregated
                                                               ? "spHotOpsViews_AggregatedDynamicTasksColumnValues"
                                                               : "spHotOpsViews_DynamicTasksColumnValues");

                WorkflowVariable[] propagationFields = dynamicTasksViewSettings.PropagationFields;

                cmd.AddInParameter("solutionId", DbType.Guid, dynamicTasksViewSettings.SolutionId);

                cmd.AddInParameter("masterWorkflowSpaceId", DbType.Guid, dynamicTasksViewSettings.MasterWorkflowSpaceId);

                cmd.AddInParameter("viewType", DbType.Byte, dynamicTasksViewSettings.DynamicTasksViewType);

                cmd.AddInParameter("columnName", DbType.String, 250, columnName);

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
                if (dynamicTasksViewSettings.FilterExpression != null)
                {
                    SqlFilterViewQueryVisitor visitor = new SqlFilterViewQueryVisitor(filterExpressionBuilder);
                    dynamicTasksViewSettings.FilterExpression.Accept(visitor);
                }
                if (!string.Equals(filterExpressionBuilder.ToString().Trim(), string.Empty))
                {
                    cmd.AddInParameter("filterFields", DbType.String, -1,
                                       string.Concat("WHERE\t",
                                                     filterExpressionBuilder.ToString()));
                }

                cmd.AddInParameter("pageSize", DbType.Int32, 4, settings.PageSize);

                // CommandBehavior.CloseConnection makes disposing the reader also close its
                // connection, so the using block releases both after the first column of every row
                // has been copied into the list.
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
        /// Doubles each ']' so a name placed between square brackets stays one quoted identifier,
        /// e.g. "x]y" becomes "x]]y"; null or empty input is returned as it came.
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
