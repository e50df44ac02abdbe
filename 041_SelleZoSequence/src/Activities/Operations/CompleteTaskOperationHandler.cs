using System.Collections.Generic;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Activities.Operations
{
    /// <summary>
    /// Provides the default operation handler for the ActivityOperationContext.
    /// </summary>
    /// <typeparam name="T">The type of the ActivityOperationContext.</typeparam>
    internal sealed class CompleteTaskOperationHandler<T> : ActivityOperationHandler<T>
        where T : ActivityOperationContext, ITaskOperationContext
    {
        static CompleteTaskOperationHandler<T> instance = new CompleteTaskOperationHandler<T>();
        System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> policies;

        CompleteTaskOperationHandler() : base()
        {
            List<IOperationPolicy> policylist = new List<IOperationPolicy>();
            // The only requirement is read and write access to the task.
            policylist.Add(TaskAuthorizationPolicy.ReadAndWrite);
            this.policies = policylist.AsReadOnly();
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        /// <summary>
        /// Gets the default instance of the handler.
        /// </summary>
        internal static CompleteTaskOperationHandler<T> Instance
        {
            get { return CompleteTaskOperationHandler<T>.instance; }
        }

        protected override void ExecuteActivity(T operationContext)
        {
            ActivityInstance activityInstance = operationContext.ActivityInstance;
            TaskInstance taskInstance = operationContext.TaskInstance;
            try
            {
                // Completing an already completed task is skipped, so a repeated call does not
                // complete it twice.
                if (!taskInstance.IsCompleted)
                {
                    taskInstance.Complete();
                }

                if (operationContext.ForceCloseActivity)
                {
                    // When forced, only a not yet executed activity (Created or Pending) is marked
                    // Executed; any other status is left as it is.
                    if (activityInstance.Status == ActivityInstanceStatus.Created || activityInstance.Status == ActivityInstanceStatus.Pending)
                    {
                        activityInstance.SetStatus(ActivityInstanceStatus.Executed);
                    }
                }
            }
            finally
            {
                // Marked modified even when completion throws, so partial changes are kept.
                activityInstance.SetModified();
            }
        }
    }
}
