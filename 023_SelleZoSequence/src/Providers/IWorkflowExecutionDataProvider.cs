/*
 * Declares the storage operations the workflow runtime needs for workflow and activity instances.
 * It covers lookups and filtered queries, adds, updates, deletes, aborts and rollbacks, an action
 * log, and a time-bounded lock on a workflow instance. Through its members it also exposes a retry
 * error classifier, a command timeout and whether transactions are supported. It extends
 * IDataProvider.
 */
namespace SelleZo.Sequence.Providers
{
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Runtime;
    using System;
    using System.Collections.Generic;

    internal interface IWorkflowExecutionDataProvider : IDataProvider
    {
        /// <summary>
        /// Classifies a caught exception as transient or not through
        /// IRetryErrorDetectionPolicy.IsTransient.
        /// </summary>
        IRetryErrorDetectionPolicy ErrorDetection { get; }
        TimeSpan CommandTimeout { get; }
        bool SupportsTransactions { get; }

        WorkflowInstanceMetadata GetWorkflowInstance(long workflowInstanceId);
        /// <summary>
        /// Returns two results through out parameters: the activity instance metadata and a
        /// workflow instance metadata.
        /// </summary>
        void GetActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstance, out WorkflowInstanceMetadata workflowInstance);
        /// <summary>
        /// Takes a user id as well as the select arguments.
        /// </summary>
        IEnumerable<WorkflowInstanceMetadata> QueryWorkflowInstances(WorkflowInstanceSelectArguments selectArguments, int usreId);
        /// <summary>
        /// Hands back two sequences through out parameters, activity instances and workflow
        /// instances, instead of a single return value.
        /// </summary>
        void QueryActivityInstances(ActivityInstanceSelectArguments selectArguments, out IEnumerable<ActivityInstanceMetadata> activitieInstances, out IEnumerable<WorkflowInstanceMetadata> workflowInstances);

        void AddWorkflowInstance(WorkflowInstanceMetadata workflowInstance);
        void UpdateWorkflowInstance(WorkflowInstanceMetadata activityInstance);
        void DeleteWorkflowInstance(long workflowInstanceId);
        void AbortWorkflowInstance(WorkflowInstanceMetadata workflowInstance);
        /// <summary>
        /// Workflow rollback is keyed by id and stamped with the acting user and a time, while
        /// activity rollback below takes the full metadata.
        /// </summary>
        void RollbackWorkflowInstance(long workflowInstanceId, int userId, DateTime time);

        void AddActivityInstance(ActivityInstanceMetadata activityInstance);
        /// <summary>
        /// Closing works on a batch only, while update and state update each come in single and
        /// batch overloads.
        /// </summary>
        void CloseActivityInstance(IEnumerable<ActivityInstanceMetadata> instances);
        void UpdateActivityInstance(ActivityInstanceMetadata activityInstance);
        void UpdateActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances);
        void UpdateActivityInstanceState(IEnumerable<ActivityInstanceMetadata> activityInstances);
        void UpdateActivityInstanceState(ActivityInstanceMetadata activityInstance);
        void DeleteActivityInstance(long activityInstanceId);
        IEnumerable<ActivityInstanceMetadata> GetActivityInstances(long workflowInstanceId);
        void RollbackActivityInstance(ActivityInstanceMetadata activityInstance, int userId, DateTime time);

        /// <summary>
        /// The activity instance id is nullable, so an action can be logged against the workflow
        /// instance alone. The performer and the original performer are separate ids, and extra
        /// values go through the params array.
        /// </summary>
        void LogWorkflowInstanceAction(long workflowInstanceId, long? activityInstanceId, string actionKey, int performedById, int performedByOriginalId, DateTime date, params object[] args);
        /// <summary>
        /// The actions logged for the workflow instance, in the order they were logged, each with
        /// the sub-workflow instance its activity instance started.
        /// </summary>
        IEnumerable<WorkflowInstanceLogEntry> GetWorkflowInstanceLog(long workflowInstanceId);
        /// <summary>
        /// The caller supplies both the lock expiry and the current time, and a Boolean comes back.
        /// </summary>
        bool LockWorkflowInstance(long workflowInstanceId, DateTime lockedUntil, DateTime now);
    }
}
