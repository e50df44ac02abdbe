/*
 * When a sub-workflow activity instance is deleted or rolled back, this decides what happens to
 * the sub-workflow instance it points to. The instance's Value holds that sub-workflow instance
 * id. The action comes from the activity's DeleteBehavior: RollbackAction while rolling back,
 * otherwise DeleteAction. Cascade runs the delete verifier on the sub-workflow instance and either
 * copies its cancellation onto the event args or stores the verified context on the activity
 * instance. Restrict always cancels, and None or any unlisted value does nothing.
 */
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Activities
{
    internal sealed class SubWorkflowActivityInstanceDeleteHelper
    {
        /// <summary>
        /// Only static members are used, so the constructor is private.
        /// </summary>
        private SubWorkflowActivityInstanceDeleteHelper()
        {
        }

        internal static void OnDeleting(SubWorkflowActivity activity, ActivityInstanceDeletingEventArgs e)
        {
            // With no stored sub-workflow id, nothing happens, whatever action is configured.
            object value = e.ActivityInstance.Value;
            if (value != null)
            {
                SubWorkflowActivityInstanceDeleteAction action = GetAction(activity, e.Context);
                switch (action)
                {
                    default:
                    case SubWorkflowActivityInstanceDeleteAction.None:
                        break;

                    case SubWorkflowActivityInstanceDeleteAction.Cascade:
                        // Value must hold a boxed long here; ids of zero or below are skipped.
                        long subworkflowInstanceId = (long)value;
                        if (subworkflowInstanceId > 0)
                        {
                            var subWorkflowInstance = GetSubWorkflowInstance(e.ActivityInstance, subworkflowInstanceId);
                            // If the sub-workflow instance is not found, the delete goes ahead
                            // without cancel.
                            if (subWorkflowInstance != null)
                            {
                                var deleteContext = new WorkflowInstanceDeleteContext(e.Context, subWorkflowInstance);
                                WorkflowInstanceDeleteResult verifyResult = WorkflowInstanceDeleteVerifier.Verify(deleteContext);
                                // The verifier's reason, reason key and force-rollback support are
                                // copied as they are, so the caller sees why the sub-workflow
                                // instance cannot be removed.
                                if (verifyResult.Cancelled)
                                {
                                    e.Cancel = true;
                                    e.CancelReason = verifyResult.CancelReason;
                                    e.CancelReasonKey = verifyResult.CancelReasonKey;
                                    e.SupportsForceRollback = verifyResult.SupportsForceRollback;
                                }
                                else
                                {
                                    // The verified context is kept in the activity instance's
                                    // items under "__DeleteContext"; the sub-workflow instance is
                                    // not deleted here.
                                    e.ActivityInstance.Items["__DeleteContext"] = deleteContext;
                                }
                            }
                        }
                        break;

                    case SubWorkflowActivityInstanceDeleteAction.Restrict:
                        // Restrict cancels on any non-null Value, without looking up the
                        // sub-workflow instance; only the message differs between rollback and
                        // plain delete.
                        e.Cancel = true;

                        if (e.Context.WithRollback)
                        {
                            e.CancelReason = Rs.MsgRollbackSubWorkflowActivityCancelled;
                            e.CancelReasonKey = "MsgRollbackSubWorkflowActivityCancelled";
                        }
                        else
                        {
                            e.CancelReason = Rs.MsgDeleteSubWorkflowActivityCancelled;
                            e.CancelReasonKey = "MsgDeleteSubWorkflowActivityCancelled";
                        }
                        break;
                }
            }
        }

        private static SubWorkflowActivityInstanceDeleteAction GetAction(SubWorkflowActivity activity, WorkflowInstanceDeleteContext context)
        {
            // With the defaults of SubWorkflowActivityInstanceDeleteBehavior, a rollback gives
            // Restrict and a plain delete gives None.
            return context.WithRollback
                ? activity.DeleteBehavior.RollbackAction
                : activity.DeleteBehavior.DeleteAction;
        }

        private static WorkflowInstance GetSubWorkflowInstance(ActivityInstance activityInstance, long subworkflowInstanceId)
        {
            var service = activityInstance.WorkflowInstance.Engine.GetServiceWithCheck<Runtime.IWorkflowExecutionService>();
            return service.GetSubWorkflowInstance(activityInstance, subworkflowInstanceId);
        }
    }
}
