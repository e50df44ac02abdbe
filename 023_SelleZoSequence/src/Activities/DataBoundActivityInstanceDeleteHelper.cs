using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Runtime;
using CommonConstants = SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants;
using DiagManager = SelleZo.Sequence.Diagnostics.Manager<SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants>;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// This class is a helper class for deleting data in the '_USR' tables.
    /// </summary>
    internal sealed class DataBoundActivityInstanceDeleteHelper
    {
        #region CTR

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBoundActivityInstanceDeleteHelper"/> class.
        /// </summary>
        private DataBoundActivityInstanceDeleteHelper()
        {
        }

        #endregion

        /// <summary>
        /// Determines whether the data bound activity can be deleted.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="e">The <see cref="ActivityInstanceDeletingEventArgs"/> instance containing the event state.</param>
        internal static void OnDeleting(DataBoundActivity activity, ActivityInstanceDeletingEventArgs e)
        {
            //forward rollback has to do nothing since cascade delete will handle any data in
            //any '_USR' linked to the activity instance. Only when rolling back the activity
            //directly (not part of a ascendant rollback) instances we have to probe the data 
            //source to check whether to cancel or not. The local state is maintained in the 
            //state saved in the delete context and can't be cleared nor disposed as it lives
            //until the delete context is alive and available, that is during the rollback and
            //deletion step of the activity instance.
            if (e.Context.WithRollback)
            {
                //we cache the state to limit the number of lookups in for each data back
                DataBoundActivityInstanceDeleteState dbAiState = null;
                // Only table data sources are inspected; the first one that cancels the rollback
                // ends the loop, as a single cancellation is enough.
                foreach (DbTableDataSourceDefinition ds in activity.EnumerateDataSources().OfType<DbTableDataSourceDefinition>())
                {
                    // Default connection sources hold data in tables shared across instances, so
                    // deletion is checked against external and shared use; any other connection
                    // cancels unless forced.
                    if (ds.UseDefaultConnection)
                    {
                        //we cancel the inplace rollback since the data source is common to the other instances 
                        //indentified by the activity id in one of the keys of the table schema. 
                        //We determine if the data source is shared if:
                        //    * At least one (1) instances references the data source and the instance being deleted is Running. A running instance is considered
                        //      a shared one, but also no cascade deletion of data or external one should be allowed.
                        if (!e.Context.ForceRollback)
                        {
                            // The state is created lazily and reused for every data source of this
                            // activity, and across activities through the delete context.
                            if (dbAiState == null)
                                dbAiState = GetState(e.Context);

                            // External data existence is cancelled with a force option, so a
                            // caller may retry with a forced rollback.
                            if (dbAiState.IsExternalDataSource(ds))
                            {
                                e.Cancel = true;

                                e.CancelReason = Rs.MsgRollbackDataBoundActivityCancelledDueToExternalDataExistence;
                                e.CancelReasonKey = "MsgRollbackCancelledDueToExternalDataExistence";
                                e.SupportsForceRollback = true;
                                break;
                            }

                            // Shared use is only checked when a target instance is set; this
                            // cancellation offers no forced retry.
                            if (e.Context.ToInstance != null && dbAiState.IsSharedDataSource(ds))
                            {
                                e.Cancel = true;

                                e.CancelReason = Rs.MsgRollbackDataBoundActivityCancelled;
                                e.CancelReasonKey = "MsgRollbackDataBoundActivityCancelled";
                                break;
                            }
                        }
                    }
                    else
                    {
                        //when using external sources we must not cascade delete them unless forced.                         
                        if (!e.Context.ForceRollback)
                        {
                            e.Cancel = true;
                            e.CancelReason = Rs.MsgRollbackDataBoundActivityCancelledDueToExternalDataExistence;
                            e.CancelReasonKey = "MsgRollbackCancelledDueToExternalDataExistence";
                            e.SupportsForceRollback = true;
                        }
                        // Leaves the loop even on a forced rollback, so table sources after a
                        // non-default one are never checked.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Cascades the delete of all activity instance not explicits deleted to the underlined <see cref="DataBoundActivity"/> <see cref="DataSource"/>.
        /// </summary> 
        /// <param name="activityInstance">The activity instance.</param>
        /// <remarks>
        /// <para>That will happen when rolling back a workflow instance.</para>
        /// <para>The activity instance is associated with a data bound activity, with more than one data source.</para>        
        /// <para>If <see cref="DataBoundActivity"/> is an instance of <see cref="DataBoundActivity{TDataSourceDefinition}"/>
        /// only the executor (if implements <see cref="IDbTableDataSourceExecutor"/> interface) will be considered. All other executors 
        /// will be ignored as they are not meant to handle any logic associated to these class.
        /// Users must implement OnInstanceDeleting to provide specific cascade delete processing.</para>
        /// </remarks>
        internal static void DeleteData(ActivityInstance activityInstance)
        {
            // delete underlined data bound activity data.                           
            DataBoundActivity dataBoundActivity = (DataBoundActivity)activityInstance.Activity;

            // A single table source is deleted by the instance's own data key; other data sources
            // go through the helper, each with a key derived from its key fields.
            DbTableDataSourceDefinition ds = dataBoundActivity.DataSource as DbTableDataSourceDefinition;
            if (ds != null)
            {
                // Without a stored data key there is nothing to match, so no delete is issued.
                if (ds.UseDefaultConnection && activityInstance.DataKeyValue != null)
                {
                    ((IDbTableDataSourceExecutor)ds.GetExecutor()).ExecuteDelete(activityInstance.DataKeyValue.ToDictionary());
                }
            }
            else
            {
                DataBoundActivityHelper helper = GetDataBoundActivityHelper(dataBoundActivity);
                if (helper != null)
                {
                    foreach (object dataSource in helper.DataSources)
                    {
                        DbTableDataSourceDefinition tableDataSource = helper.GetUnderlinedDataSourceDefinition(dataSource);
                        if (tableDataSource != null)
                        {
                            DataKey dataKey = CreateDataKey(tableDataSource, activityInstance);
                            // Sources whose key cannot be derived are skipped rather than risking
                            // a delete with an unrelated key.
                            if (dataKey != null)
                                helper.ExecuteDelete(dataSource, dataKey.ToDictionary());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The state is kept in the delete context under its type, so all activities of one
        /// rollback share it for the lifetime of that context.
        /// </summary>
        private static DataBoundActivityInstanceDeleteState GetState(WorkflowInstanceDeleteContext ctx)
        {
            DataBoundActivityInstanceDeleteState state = ctx.State[typeof(DataBoundActivityInstanceDeleteState)] as DataBoundActivityInstanceDeleteState;
            if (state == null)
            {
                state = new DataBoundActivityInstanceDeleteState(ctx.ToInstance);
                ctx.State[typeof(DataBoundActivityInstanceDeleteState)] = state;
            }
            return state;
        }

        /// <summary>
        /// Maps the known key fields to values from the activity instance; returns null for any
        /// unknown key field so no delete is attempted on an unknown relation.
        /// </summary>
        private static DataKey CreateDataKey(DbTableDataSourceDefinition ds, ActivityInstance activityInstance)
        {
            DataKey dataKey = null;
            // Only default connection sources with at least one key field get a key; all others
            // return null.
            if (ds.UseDefaultConnection && ds.KeyFields != null && ds.KeyFields.Length > 0)
            {
                if (ds.KeyFields.Length == 1)
                {
                    if (String.Compare(ds.KeyFields[0], "fldIActId", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        dataKey = new DataKey("fldIActId", activityInstance.Id);
                    }
                    else if (String.Compare(ds.KeyFields[0], "fldIWfId", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        dataKey = new DataKey("fldIWfId", activityInstance.WorkflowInstanceId);
                    }
                    else if (String.Compare(ds.KeyFields[0], "fldMasterIWfId", StringComparison.OrdinalIgnoreCase) == 0 && activityInstance.WorkflowInstanceId == activityInstance.WorkflowInstance.MasterWorkflowInstanceId)
                    {
                        dataKey = new DataKey("fldMasterIWfId", activityInstance.WorkflowInstance.MasterWorkflowInstanceId);
                    }
                    else if (String.Compare(ds.KeyFields[0], "fldAIId", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // if the key field is the PK of the _USR table, no need to establish a data key.                        
                    }
                    else
                    {
                        // this case of a single key field in the _USR data source is not supported by default.                        
                        return null;
                    }
                }
                else
                {
                    // composite key in the _USR data source.
                    List<DataKeyMember> ol = new List<DataKeyMember>();
                    foreach (string keyField in ds.KeyFields)
                    {
                        if (String.Compare(keyField, "fldIActId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ol.Add(new DataKeyMember("fldIActId", activityInstance.Id));
                        }
                        else if (String.Compare(keyField, "fldIWfId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ol.Add(new DataKeyMember("fldIWfId", activityInstance.WorkflowInstanceId));
                        }
                        else if (String.Compare(keyField, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase) == 0 && activityInstance.WorkflowInstanceId == activityInstance.WorkflowInstance.MasterWorkflowInstanceId)
                        {
                            ol.Add(new DataKeyMember("fldMasterIWfId", activityInstance.WorkflowInstance.MasterWorkflowInstanceId));
                        }
                        else if (String.Compare(keyField, "fldAIId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // if the key field is the PK of the USR table, no need to establish a data key.                        
                        }
                        else
                        {
                            // this case of a component single key field in the _USR data source is not supported by default.                            
                            return null;
                        }
                    }

                    // A composite key made only of primary key fields, or a master key on a
                    // non-master instance, leaves the list empty and falls through to the column
                    // lookup.
                    if (ol.Count > 0)
                        dataKey = new DataKey(ol.ToArray());
                }

                // Falls back to the activity instance id when the table has that column, even
                // though it is not a declared key field.
                if (dataKey == null)
                {
                    // if the data source does not use any of the known keys in the intermediate _USR table,
                    // we cannot deduce the relationship among the data in the _USR table and the underlined data source.

                    DbTableColumn fld = null;
                    foreach (DbTableColumn column in ds.TableSchema.Columns)
                    {
                        if (String.Compare(column.ColumnName, "fldIActId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            fld = column;
                            break;
                        }
                    }

                    if (fld != null)
                    {
                        dataKey = new DataKey("fldIActId", activityInstance.Id);
                    }
                }
            }

            return dataKey;
        }

        /// <summary>
        /// Reuses the enumerable itself when it already is a helper, otherwise wraps it; a null
        /// enumerable gives no helper and nothing is deleted.
        /// </summary>
        private static DataBoundActivityHelper GetDataBoundActivityHelper(DataBoundActivity activity)
        {
            DataBoundActivityHelper helper = null;

            IEnumerable<DbDataSourceDefinition> enumerable = activity.EnumerateDataSources();
            if (enumerable != null)
            {
                helper = enumerable as DataBoundActivityHelper;
                if (helper == null)
                {
                    helper = new DataBoundActivityHelper(activity, enumerable);
                }
            }

            return helper;
        }
    }
}
