/*
 * Creates message instances for an activity, either in one batch or one activity instance per
 * runtime recipient. Two policies guard it: an authorization check for the add-recipient action,
 * then SendMessagePolicy, which weighs the message state, fetch state, popup mode, dynamic
 * settings and permission. ExecuteActivity first gives the message the behavior type of existing
 * instances, then picks the multi-instancing or batch path from the context. The activity instance
 * is marked modified on every exit, including the early return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Activities.Operations
{
    internal sealed class SendMessageOperationHandler<T> : ActivityOperationHandler<T>
         where T : ActivityOperationContext, ISendMessageOperationContext
    {
        public SendMessageOperationHandler()
        {
            var policies = new List<IOperationPolicy>();
            policies.Add(new ActivityAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.AddRecipient));
            policies.Add(new SendMessagePolicy());

            // Read-only wrapper fixes the order: authorization, then the send rules.
            this.policies = policies.AsReadOnly();
        }

        private ReadOnlyCollection<IOperationPolicy> policies;

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        protected override void ExecuteActivity(T operationContext)
        {
            ActivityInstance activityInstance = operationContext.ActivityInstance;
            try
            {
                WorkflowInstance workflowInstance = activityInstance.WorkflowInstance;
                var activity = activityInstance.Activity;
                Message message = operationContext.Message;

                // The trace call is made only when information tracing is on, avoiding its cost
                // otherwise.
                if (DiagnosticUtility.Runtime.ShouldTraceInformation) {
                    DiagnosticUtility.Runtime.MessageInstanceCreating(activityInstance);
                }

                // Runs only when instances already exist, so a first send keeps the message's own
                // behavior types on its recipient sets.
                if (activityInstance.MessagesInstances.Any())
                {
                    Guid messageBehaviorType = activityInstance.MessagesInstances.First().MessageBehaviorType;
                    // One behavior identifier is replaced by another; all other values are applied
                    // as read.
                    if (messageBehaviorType == new Guid("af9b7db7-ef8d-41c7-b8d6-4dd212252978"))
                    {
                        messageBehaviorType = new Guid("ed598f50-f934-4efa-8c80-eb2707b99d02");
                    }

                    // The temporary context built from the activity's context is disposed after
                    // every recipient set has been updated.
                    using (WorkflowContext context = new DummyWorkflowContext(activity.Context))
                    {
                        message.SetAsOwner();
                        message.AttachContext(context);

                        foreach (RecipientSet recipients in message.Recipients)
                        {
                            recipients.MessageBehaviorType = messageBehaviorType;
                        }
                    }
                }

                // With multi-instancing each runtime recipient gets its own message instance,
                // mostly on new activity instances.
                if (operationContext.UseMultiInstancing)
                {
                    // Recipients are resolved at run time against the workflow and the current
                    // activity instance.
                    var createdRecipients = message.CalculateRuntimeRecipients(workflowInstance, activityInstance);

                    bool first = true;
                    foreach (var createdRecipient in createdRecipients)
                    {
                        // The first recipient always lands on the current instance, and so does
                        // any later one while it still reports no message instances; for
                        // recipients A, B, C, A goes here and B and C go to new instances once the
                        // count is non-zero.
                        if (first || activityInstance.MessagesInstances.Count == 0)
                        {

                            message.CreateMessageInstance(workflowInstance, activityInstance, createdRecipient);
                            first = false;
                            continue;
                        }

                        // Each new activity instance is created from the same activity in the
                        // operation's execution context.
                        message.CreateMessageInstance(workflowInstance, activity.CreateInstance(operationContext.ExecutionContext), createdRecipient);
                    }

                    // Returning here skips the batch path below, but the finally block still marks
                    // the instance modified.
                    return;
                }
                // Without multi-instancing all message instances go onto the current activity
                // instance in one call.
                message.CreateMessageInstances(activityInstance);
            }
            finally
            {
                // Flags the instance as modified whether creation succeeded, threw, or returned
                // early.
                activityInstance.SetModified();
            }
        }

        /// <summary>
        /// Order matters: disabled and fetched checks refuse first, then popup, dynamic settings
        /// and permission each may allow.
        /// </summary>
        private class SendMessagePolicy : IOperationPolicy
        {
            public bool CheckAccess(OperationContext context, ref Exception exception)
            {
                ActivityInstance activityInstance = ((ActivityOperationContext)context).ActivityInstance;
                Message message = ((IMessageActivity)activityInstance.Activity).Message;
                if (!message.Enabled)
                {
                    exception = ThrowUtilEx.OperationOnDisabledMessage();
                    return false;
                }

                // Any non-zero FetchedById blocks sending; null and zero count as not fetched.
                if (activityInstance.FetchedById != null && activityInstance.FetchedById != 0)
                {
                    exception = ThrowUtilEx.OperationOnActivityInstanceIsNotAllowedWhenFetched();
                    return false;
                }

                IEnumerable<MessageInstance> messageInstances = activityInstance.MessagesInstances;
                if (message.SupportsPopup && message.Popup && !messageInstances.Any())
                {
                    // There is a case where the user's recipients may not be calculated by the moment we need to execute the activity in START
                    return true;
                }

                // Dynamic send permission allows the operation regardless of the user's permission
                // level.
                if (message.SupportsDynamicSettings && message.DynamicSettings.AllowSend)
                {
                    return true;
                }

                // With only FullControl, sending is allowed just for messages that support popup;
                // otherwise it is refused as not allowed.
                if (activityInstance.GetPermissionAccess() == ActivityPermissionAccess.FullControl)
                {
                    if (!message.SupportsPopup)
                    {
                        exception = ThrowUtilEx.OperationOnMessageIsNotAllowed();
                        return false;
                    }

                    return true;
                }

                // Reached when none of the allowing rules matched, e.g. a user below FullControl
                // on a message without dynamic send.
                exception = ThrowUtilEx.OperationOnActivityInstanceUnauthorizedAccess();
                return false;
            }
        }
    }
}
