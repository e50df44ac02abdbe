/*
 * Deletes the user data stored for task instances that are being reassigned or recalled.
 * DeleteTaskData first picks the activity's data sources that are keyed per task instance, or,
 * only when every instance of the activity is affected, keyed per activity instance; a
 * delete-state built with the workflow's other data-bound activity instances decides which tables
 * may be touched. It then deletes rows per task instance, running activity-keyed deletes only
 * once. IsDataSourceHasKey decides which key a table carries.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelleZo.Sequence.Activities.Operations
{
    internal class ReassignOrRecallTaskDataManager
    {
        internal static void DeleteTaskData(ReadOnlyCollection<MessageInstance> taskInstancesToDelete, ActivityInstance activityInstance)
        {
            // Null or empty input deletes nothing.
            if (taskInstancesToDelete == null || taskInstancesToDelete.Count == 0)
            {
                return;
            }

            // The activity must be a DataBoundActivity or the cast throws; if its data sources are
            // not a DataBoundActivityHelper nothing is deleted.
            DataBoundActivityHelper dataBoundActivity = ((DataBoundActivity)activityInstance.Activity).EnumerateDataSources() as DataBoundActivityHelper;
            if (dataBoundActivity != null)
            {
                ArrayList listOfUserDataSources = new ArrayList();
                // True only when the affected instances count equals all message instances, e.g. 3
                // of 3; only then may activity-keyed rows go.
                bool instancesHasEntireActivity = taskInstancesToDelete.Count == activityInstance.MessagesInstances.Count;
                List<ActivityInstance> otherDataBoundActivities = new List<ActivityInstance>();
                // Every other data-bound activity instance, this one excluded by Id, feeds the
                // delete-state check below.
                foreach (ActivityInstance otherActivityInstance in activityInstance.WorkflowInstance.ActivityInstances.UnsafeGetItems())
                {
                    if (otherActivityInstance.Activity is DataBoundActivity && otherActivityInstance.Id != activityInstance.Id)
                    {
                        otherDataBoundActivities.Add(otherActivityInstance);
                    }
                }

                DataBoundActivityInstanceDeleteState state = new DataBoundActivityInstanceDeleteState(activityInstance, otherDataBoundActivities);

                foreach (Object dataSourceName in dataBoundActivity.DataSources)
                {
                    DbTableDataSourceDefinition table = dataBoundActivity.GetUnderlinedDataSourceDefinition(dataSourceName);
                    // Tables rejected by the delete-state or without a definition are never
                    // selected, so the loop below only sees approved sources.
                    if (table != null && state.IsValidForDelete(table))
                    {
                        // A per-task key wins; the activity key is checked only when the per-task
                        // key is absent.
                        if (IsDataSourceHasKey("fldAIId", table))
                        {
                            listOfUserDataSources.Add(dataSourceName);
                        }
                        else if (instancesHasEntireActivity && IsDataSourceHasKey("fldIActId", table))
                        {
                            listOfUserDataSources.Add(dataSourceName);
                        }
                    }
                }

                ArrayList userDataSourcesCompleted = null;
                // Each element must be a TaskInstance, or the foreach cast throws.
                foreach (TaskInstance taskInstance in taskInstancesToDelete)
                {
                    foreach (object dataSourceName in listOfUserDataSources)
                    {
                        // Skips sources whose activity-keyed delete has already run, so that
                        // delete happens once however many tasks there are.
                        if (userDataSourcesCompleted == null || !userDataSourcesCompleted.Contains(dataSourceName))
                        {
                            DbTableDataSourceDefinition table = dataBoundActivity.GetUnderlinedDataSourceDefinition(dataSourceName);
                            // Per-task sources are deleted once per task: with tasks 11, 12 and
                            // 13, three deletes keyed by each id.
                            if (IsDataSourceHasKey("fldAIId", table))
                            {
                                dataBoundActivity.ExecuteDelete(
                                    dataSourceName,
                                    new DataKey(
                                        "fldAIId",
                                        taskInstance.Id
                                    ).ToDictionary()
                                );
                            }
                            else if (instancesHasEntireActivity && IsDataSourceHasKey("fldIActId", table))
                            {
                                // One delete by the activity instance id removes rows for all its
                                // tasks at once.
                                dataBoundActivity.ExecuteDelete(
                                    dataSourceName,
                                    new DataKey(
                                        "fldIActId",
                                        activityInstance.Id
                                    ).ToDictionary()
                                );

                                if (userDataSourcesCompleted == null)
                                {
                                    userDataSourcesCompleted = new ArrayList();
                                }

                                userDataSourcesCompleted.Add(dataSourceName);
                            }
                        }
                    }

                    // Stops early once every selected source was activity-keyed and done; a source
                    // keyed per task keeps the loop running over all tasks.
                    if (userDataSourcesCompleted != null && userDataSourcesCompleted.Count == listOfUserDataSources.Count)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches keyName case-insensitively against the table's secondary key fields, or its key
        /// fields when the secondary set is null, empty or a single empty entry.
        /// </summary>
        private static bool IsDataSourceHasKey(string keyName, DbTableDataSourceDefinition table)
        {
            string[] fieldNames = table.SecondaryKeyFields;
            // For example, secondary fields holding one empty string fall back to KeyFields, so
            // "FLDAIID" there still matches "fldAIId".
            if (fieldNames == null || fieldNames.Length == 0 || (fieldNames.Length == 1 && String.IsNullOrEmpty(fieldNames[0])))
            {
                fieldNames = table.KeyFields;
            }

            // Null key fields mean no match rather than an error.
            if (fieldNames != null)
            {
                foreach (string fieldName in fieldNames)
                {
                    if (String.Compare(fieldName, keyName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
