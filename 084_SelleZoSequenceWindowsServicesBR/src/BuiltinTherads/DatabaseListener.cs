/*
 * Raises database listener activities when new rows show up in their source data. For each active
 * workflow's listener that has source activities and a context, it runs both the source query and
 * the destination query. Each source row is then matched by key field against the destination
 * rows. A source row with no match is copied into the in-memory destination table, its values are
 * placed into the listener's parameters, and the listener's executable instances are executed
 * through ListenerActivityExecutor. Errors are caught per row, per listener and overall, so one
 * failure does not stop the rest of the pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
    public class DatabaseListener : IDatabaseListener
    {
        /// <summary>
        /// The caller can set bAbort through the ref parameter to stop the pass; it is checked only
        /// between listeners, so the current listener's rows are always finished.
        /// </summary>
        public void Listen(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort)
        {
            try
            {
                var definitionService = engine.GetServiceWithCheck<IWorkflowDefinitionService>();
                var executionService = engine.GetServiceWithCheck<IWorkflowExecutionService>();

                // Keeps only DatabaseListenerActivity instances from active workflows that have at
                // least one source activity; listeners without sources are never polled.
                List<DatabaseListenerActivity> dbListeners = definitionService
                    .Workflows
                    .Where(wf => wf.IsActive)
                    .SelectMany(wf => wf.Activities)
                    .OfType<DatabaseListenerActivity>()
                    .Where(act => act.SourceActivities != null && act.SourceActivities.Count > 0)
                    .ToList();

                foreach (var dbListener in dbListeners)
                {
                    if (bAbort)
                    {
                        break;
                    }

                    // A listener without a context is skipped, and so is the one-millisecond pause
                    // below.
                    if (dbListener.Context != null)
                    {
                        try
                        {
                            // Only the first table of each result set is used, for both source and
                            // destination.
                            DataSet sourceDataSet = (DataSet)(dbListener.GetSourceDataSourceExecutor() as DbDataSourceExecutor).Execute();
                            DataSet destDataSet = (DataSet)(dbListener.DataSource.GetExecutor() as DbDataSourceExecutor).Execute();

                            foreach (DataRow dataRow in sourceDataSet.Tables[0].Rows)
                            {

                                try
                                {
                                    string filter;
                                    if (!dataRow.IsNull(dbListener.KeyField) && dataRow[dbListener.KeyField] != null)
                                    {
                                        // Builds a DataTable.Select expression on the key column,
                                        // with single quotes doubled: a key of O'Neil becomes
                                        // [Key] = 'O''Neil'.
                                        filter = string.Format("[{0}] = '{1}'", dbListener.KeyField, dataRow[dbListener.KeyField].ToString().Replace("'", "''"));
                                    }
                                    else
                                    {
                                        // A null key in the source matches destination rows whose
                                        // key is also null.
                                        filter = string.Format("[{0}] IS NULL", dbListener.KeyField);
                                    }

                                    var destDataRows = destDataSet.Tables[0].Select(filter);
                                    // Only source rows with no destination row for the same key
                                    // count as new; matched rows are ignored.
                                    if (destDataRows.Length == 0)
                                    {
                                        DataRow newDataRow = destDataSet.Tables[0].NewRow();

                                        // The parameter dictionary comes from the destination
                                        // table definition; only source columns with the same name
                                        // as a parameter fill in a value.
                                        var parameters = (dbListener.DataSource as DbTableDataSourceDefinition).CreateParametersDictionary();
                                        foreach (DataColumn col in sourceDataSet.Tables[0].Columns)
                                        {
                                            // Every source column must also exist in the
                                            // destination table; a missing column throws and is
                                            // caught by the per-row handler.
                                            newDataRow[col.ColumnName] = dataRow[col.ColumnName];
                                            if (parameters.ContainsKey(col.ColumnName))
                                            {
                                                parameters[col.ColumnName] = dataRow[col.ColumnName];
                                            }
                                        }

                                        // Adding the row to the in-memory destination table lets
                                        // later source rows with the same key find it, so a
                                        // duplicate key fires the listener only once per pass.
                                        destDataSet.Tables[0].Rows.Add(newDataRow);

                                        var selectArgs = new ActivityInstanceSelectArguments();
                                        selectArgs.ActivityId = dbListener.Id;
                                        selectArgs.ExecutableOnly = true;

                                        // A blocking listener targets only pending instances; a
                                        // non-blocking one also takes created instances and those
                                        // whose event was already issued.
                                        if (dbListener.IsBlocking)
                                        {
                                            selectArgs.StatusFilter.Add(ActivityInstanceStatus.Pending);
                                        }
                                        else
                                        {
                                            selectArgs.StatusFilter.Add(ActivityInstanceStatus.Pending);
                                            selectArgs.StatusFilter.Add(ActivityInstanceStatus.Created);
                                            selectArgs.StatusFilter.Add(ActivityInstanceStatus.EventIssued);
                                        }

                                        ListenerActivityExecutor.Execute(engine, dbListener, parameters, selectArgs);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Per-row failure: it is logged with the workflow and activity
                                    // ids, and the loop goes on to the next source row.
                                    string errMsg = "SEQUENCE Background Runtime Service.\nSynchronizing database listeners.\n" +
                                        "Workflow Id: " + dbListener.Workflow.Id + ".\n" + "Activity Id: " + dbListener.Id + ".\n" + ex.Message;
                                    DiagnosticUtility.Runtime.TraceErrorData(errMsg);
                                    DiagnosticUtility.EventLog.LogError(errMsg, ex);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Failure while running either query or reading the results; it is
                            // logged, and the next listener is processed.
                            string errMsg = "SEQUENCE Background Runtime Service.\nSynchronizing database listeners.\n" +
                                                                        "Worflow Id: " + dbListener.Workflow.Id + ".\n" + "Activity Id: " + dbListener.Id + ".\n" + ex.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(errMsg);
                            DiagnosticUtility.EventLog.LogError(errMsg, ex);
                        }

                        // A short pause between listeners gives up the thread briefly.
                        Thread.Sleep(1);
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the per-listener handling, such as missing engine
                // services or errors while reading the workflow definitions.
                string exceptionMessage = "SEQUENCE Background Runtime Service.\nSynchronizing database listeners.\n" + ex.Message;
                DiagnosticUtility.Runtime.TraceErrorData(exceptionMessage);
                DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
            }
        }
    }
}
