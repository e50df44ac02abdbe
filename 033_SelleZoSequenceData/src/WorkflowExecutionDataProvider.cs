/*
 * Abstract base for database-specific workflow execution stores. It implements
 * IWorkflowExecutionDataProvider explicitly and forwards each member to a protected abstract or
 * virtual member that a subclass supplies. IDataProvider.Initialize must run first. It creates the
 * DataProvider exposed as Provider and sets the command timeout from configuration; until then
 * Provider is null and CommandTimeout is zero. The operations cover workflow instances, activity
 * instances, the action log and instance locking.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Data.Entity;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Because the interfaces are implemented explicitly, outside code reaches these operations
    /// only through an interface reference, while subclasses override the protected members.
    /// </summary>
    internal abstract class WorkflowExecutionDataProvider : IWorkflowExecutionDataProvider, IDataProvider
    {
        /// <summary>
        /// Assigned only in Initialize and read through Provider.
        /// </summary>
        private DataProvider provider;
        /// <summary>
        /// Zero until Initialize converts the configured seconds, so 30 becomes 00:00:30.
        /// </summary>
        private TimeSpan commandTimeout;

        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        /// <summary>
        /// Virtual so a subclass can replace the configured value. The interface property reads
        /// through this member, so an override is what callers see.
        /// </summary>
        protected virtual TimeSpan CommandTimeout
        {
            get { return this.commandTimeout; }
        }

        /// <summary>
        /// Defaults to true. A subclass overrides it to report false, and the interface property
        /// passes that value on.
        /// </summary>
        protected virtual bool SupportsTransactions
        {
            get { return true; }
        }

        TimeSpan IWorkflowExecutionDataProvider.CommandTimeout
        {
            get { return this.CommandTimeout; }
        }

        Runtime.IRetryErrorDetectionPolicy IWorkflowExecutionDataProvider.ErrorDetection
        {
            // Forwards to the abstract ErrorDetection, so every subclass must supply the
            // retry-error detection policy.
            get { return this.ErrorDetection; }
        }

        bool IWorkflowExecutionDataProvider.SupportsTransactions
        {
            get { return this.SupportsTransactions; }
        }

        protected abstract Runtime.IRetryErrorDetectionPolicy ErrorDetection
        {
            get;
        }


        // Workflow Instance methods etc...
        WorkflowInstanceMetadata IWorkflowExecutionDataProvider.GetWorkflowInstance(long workflowInstanceId)
        {
            // The interface's Get maps to the subclass's Query method; only the names differ.
            return this.QueryWorkflowInstance(workflowInstanceId);
        }

        void IWorkflowExecutionDataProvider.AddWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
        {
            this.AddWorkflowInstance(workflowInstance);
        }

        void IWorkflowExecutionDataProvider.UpdateWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
        {
            this.UpdateWorkflowInstance(workflowInstance);
        }

        void IWorkflowExecutionDataProvider.AbortWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
        {
            this.AbortWorkflowInstance(workflowInstance);
        }
        /// <summary>
        /// Forwards the whole sequence to the subclass in one call. Whether the instances are
        /// closed one by one or as a batch is left to the implementation.
        /// </summary>
        void IWorkflowExecutionDataProvider.CloseActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances)
        {
            this.CloseActivityInstance(activityInstances);
        }

        void IWorkflowExecutionDataProvider.DeleteWorkflowInstance(long workflowInstanceId)
        {
            this.DeleteWorkflowInstance(workflowInstanceId);
        }

        void IWorkflowExecutionDataProvider.RollbackWorkflowInstance(long workflowInstanceId, int userId, DateTime time)
        {
            // The user id and time pass through unchanged. Recording them is up to the subclass.
            this.RollbackWorkflowInstance(workflowInstanceId, userId, time);
        }

        void IWorkflowExecutionDataProvider.RollbackActivityInstance(ActivityInstanceMetadata activityInstance, int userId, DateTime time)
        {
            this.RollbackActivityInstance(activityInstance, userId, time);
        }

        IEnumerable<WorkflowInstanceMetadata> IWorkflowExecutionDataProvider.QueryWorkflowInstances(SelleZo.Sequence.WorkflowInstanceSelectArguments selectArguments, int userId)
        {
            // The user id is handed to the subclass along with the select arguments.
            return this.QueryWorkflowInstances(selectArguments, userId);
        }

        protected abstract WorkflowInstanceMetadata QueryWorkflowInstance(long workflowInstanceId);

        protected abstract void AddWorkflowInstance(WorkflowInstanceMetadata workflowInstance);

        protected abstract void UpdateWorkflowInstance(WorkflowInstanceMetadata workflowInstance);

        protected abstract void AbortWorkflowInstance(WorkflowInstanceMetadata workflowInstance);

        protected abstract void DeleteWorkflowInstance(long workflowInstanceId);

        protected abstract void RollbackWorkflowInstance(long workflowInstanceId, int userId, DateTime time);

        //Activity Instance methods etc...
        void IWorkflowExecutionDataProvider.GetActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstance, out WorkflowInstanceMetadata workflowInstance)
        {
            // Both out values are assigned by the subclass, so one call returns an activity
            // instance together with a workflow instance.
            this.QueryActivityInstance(activityInstanceId, out activityInstance, out workflowInstance);
        }

		void IWorkflowExecutionDataProvider.QueryActivityInstances(SelleZo.Sequence.ActivityInstanceSelectArguments selectArguments, out IEnumerable<ActivityInstanceMetadata> activityInstances, out IEnumerable<WorkflowInstanceMetadata> workflowInstances)
		{
			// Follows the same out-parameter pattern, returning an activity sequence and a
			// workflow sequence from one query.
			this.QueryActivityInstances(selectArguments, out activityInstances, out workflowInstances);
		}

		void IWorkflowExecutionDataProvider.AddActivityInstance(ActivityInstanceMetadata activityInstance)
        {
            this.AddActivityInstance(activityInstance);
        }

        void IWorkflowExecutionDataProvider.UpdateActivityInstance(ActivityInstanceMetadata activityInstance)
        {
            this.UpdateActivityInstance(activityInstance);
        }

        void IWorkflowExecutionDataProvider.UpdateActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances)
        {
            // Each interface overload, single or sequence, forwards to the protected overload with
            // the same parameter shape. Overload resolution on the argument type picks the
            // matching abstract member.
            this.UpdateActivityInstance(activityInstances);
        }

        void IWorkflowExecutionDataProvider.UpdateActivityInstanceState(IEnumerable<ActivityInstanceMetadata> activityInstances)
        {
            this.UpdateActivityInstanceState(activityInstances);
        }

        void IWorkflowExecutionDataProvider.UpdateActivityInstanceState(ActivityInstanceMetadata activityInstance)
        {
            this.UpdateActivityInstanceState(activityInstance);
        }

        void IWorkflowExecutionDataProvider.DeleteActivityInstance(long activityInstanceId)
        {
            this.DeleteActivityInstance(activityInstanceId);
        }

        IEnumerable<ActivityInstanceMetadata> IWorkflowExecutionDataProvider.GetActivityInstances(long workflowInstanceId)
        {
            return this.GetActivityInstances(workflowInstanceId);
        }

        /// <summary>
        /// The out parameter names differ from the interface's, but out arguments bind by position,
        /// so the values reach the same slots.
        /// </summary>
        protected abstract void QueryActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstances, out WorkflowInstanceMetadata workflowInstances);

        protected abstract void AddActivityInstance(ActivityInstanceMetadata activityInstance);

        protected abstract void UpdateActivityInstance(ActivityInstanceMetadata activityInstance);

        protected abstract void UpdateActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances);

        protected abstract void UpdateActivityInstanceState(IEnumerable<ActivityInstanceMetadata> activityInstances);

        protected abstract void UpdateActivityInstanceState(ActivityInstanceMetadata activityInstance);

        protected abstract void CloseActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances);

        protected abstract void DeleteActivityInstance(long activityInstanceId);

        protected abstract IEnumerable<ActivityInstanceMetadata> GetActivityInstances(long workflowInstanceId);

        protected abstract IEnumerable<WorkflowInstanceMetadata> QueryWorkflowInstances(SelleZo.Sequence.WorkflowInstanceSelectArguments selectArguments, int userId);

		protected abstract void QueryActivityInstances(SelleZo.Sequence.ActivityInstanceSelectArguments selectArguments, out IEnumerable<ActivityInstanceMetadata> activityInstancesMetadata, out IEnumerable<WorkflowInstanceMetadata> workflowInstancesMetadata);

		protected abstract void RollbackActivityInstance(ActivityInstanceMetadata activityInstance, int userId, DateTime time);

        //Logging methods etc...
        void IWorkflowExecutionDataProvider.LogWorkflowInstanceAction(long workflowInstanceId, long? activityInstanceId, string actionKey, int performedById, int performedByOriginalId, DateTime date, params object[] args)
        {
            // The args array is passed as the array itself rather than expanded again, so the
            // subclass receives the same object[] the caller supplied.
            this.LogWorkflowInstanceAction(workflowInstanceId, activityInstanceId, actionKey, performedById, performedByOriginalId, date, args);
        }

        protected abstract void LogWorkflowInstanceAction(long workflowInstanceId, long? activityInstanceId, string actionKey, int performedById, int performedByOriginalId, DateTime date, params object[] args);

        IEnumerable<WorkflowInstanceLogEntry> IWorkflowExecutionDataProvider.GetWorkflowInstanceLog(long workflowInstanceId)
        {
            return this.GetWorkflowInstanceLog(workflowInstanceId);
        }

        protected abstract IEnumerable<WorkflowInstanceLogEntry> GetWorkflowInstanceLog(long workflowInstanceId);

        // Lock Workflow Instance
        bool IWorkflowExecutionDataProvider.LockWorkflowInstance(long workflowInstanceId, DateTime lockedUntil, DateTime now)
        {
            // Returns the subclass's result unchanged. The base class never reads the clock; both
            // the lock expiry and the current time come from the caller.
            return this.LockWorkflowInstance(workflowInstanceId, lockedUntil, now);
        }

        protected abstract bool LockWorkflowInstance(long workflowInstanceId, DateTime lockedUntil, DateTime now);

        /// <summary>
        /// Initializes a data provider for Sequence workflow execution.
        /// </summary>
        /// <param name="config">
        /// Named-value pairs of initialization values. These values are contained 
        /// in the settings for the data-access provider. 
        /// </param>
        void IDataProvider.Initialize(System.Collections.Specialized.NameValueCollection config)
        {
            // Creates the provider from the name-value settings passed in.
            this.provider = DataProviderFactory.Create(config);

            // The timeout comes from the global database configuration, not from the config
            // collection passed in.
            var db = SelleZo.Sequence.Utility.ConfigUtil.GetDatabase();

            // The configured value is a number of seconds, so 60 gives one minute.
            this.commandTimeout = TimeSpan.FromSeconds(db.CommandTimeout);
        }
    }
}
