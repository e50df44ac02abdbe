/*
 * Submits a task by first pushing data changes through the task's data context manager, then
 * completing or saving tasks, then optionally completing the activity. ForceCloseAllTasks extends
 * this to every task of the activity; otherwise only the submitted task is completed or saved.
 * Callers need read-and-write task authorization, and the activity is flagged modified even when a
 * step throws.
 */
using System.Collections.ObjectModel;

using SelleZo.Collections.ObjectModel;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Messaging.Runtime;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
    internal sealed class SubmitTaskOperationHandler : ActivityOperationHandler<SubmitTaskOperationContext>
    {
        private ReadOnlyCollection<IOperationPolicy> policies;

        internal SubmitTaskOperationHandler()
        {
            // Built once per handler, and Policies returns this same read-only list, so callers
            // cannot add or remove policies.
            policies = new System.Collections.Generic.List<IOperationPolicy>
            {
                SelleZo.Sequence.Activities.TaskAuthorizationPolicy.ReadAndWrite,
            }.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies => policies;

        protected override void ExecuteActivity(SubmitTaskOperationContext operationContext)
        {
            var activityInstance = operationContext.ActivityInstance;
            var taskInstance = operationContext.TaskInstance;

            try
            {
                // A direct cast: a manager of any other type throws, while a null manager skips
                // data submission.
                var dataContextManager = (TaskActivityDataContextManager)operationContext.DataContextManager;
                if (dataContextManager != null)
                {
                    var changes = operationContext.Changes;
                    if (changes == null)
                    {
                        dataContextManager.SubmitChangesInternal();
                    }
                    else
                    {
                        dataContextManager.SubmitChangesInternal(changes);
                    }
                }

                if (operationContext.ForceCloseAllTasks)
                {
                    foreach (var messageInstance in activityInstance.MessagesInstances)
                    {
                        // Each message instance is cast to a task, so a non-task throws. The local
                        // is reused and may stop pointing at the submitted task, which is why the
                        // Id check below compares with operationContext.TaskInstance.
                        taskInstance = (TaskInstance)messageInstance;

                        // Open tasks are completed. A completed task is saved only if it is the
                        // submitted one, and other completed tasks are left alone.
                        if (!taskInstance.IsCompleted)
                        {
                            taskInstance.Complete();
                        }
                        else if (taskInstance.Id == operationContext.TaskInstance.Id)
                        {
                            taskInstance.Save();
                        }
                    }
                }
                else
                {
                    // An already completed task is saved rather than completed again, even when
                    // closing was requested.
                    if (operationContext.ForceCloseTask == true && taskInstance.IsCompleted == false)
                    {
                        taskInstance.Complete();
                    }
                    else
                    {
                        taskInstance.Save();
                    }
                }

                // Only a pending activity is completed; any other status is left unchanged.
                if (operationContext.ForceCloseActivity == true && activityInstance.Status == ActivityInstanceStatus.Pending)
                {
                    activityInstance.SetStatus(ActivityInstanceStatus.Completed);
                }
            }
            finally
            {
                // Runs even if submission or completion throws, so the activity is always flagged
                // modified.
                activityInstance.SetModified();
            }
        }
    }
}
