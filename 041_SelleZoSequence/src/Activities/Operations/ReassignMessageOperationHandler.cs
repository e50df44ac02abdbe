/*
 * Moves an activity's message instances from one set of recipients to another. The constructor
 * fixes two policies: an authorization check for the reassign-recipient action, then
 * ReassignMessagePolicy, which refuses disabled messages, messages without dynamic reassign, and
 * fetched instances. ExecuteActivity copies the source recipients into a RecipientSet, gives the
 * new message the behavior type of the existing instances, and passes both to the messaging
 * service with a static callback and the context as state. That callback may delete task data and
 * then forwards to the context's own callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    internal sealed class ReassignMessageOperationHandler<T> : ActivityOperationHandler<T>
        where T : ActivityOperationContext, IReassignMessageOperationContext
    {
        public ReassignMessageOperationHandler()
        {
            var policies = new List<IOperationPolicy>();
            policies.Add(new ActivityAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.ReassignRecipient));
            policies.Add(new ReassignMessagePolicy());

            // AsReadOnly wraps the list so users of Policies cannot add or drop checks;
            // authorization is listed before the reassign rules.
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
                IMessageActivity messageActivity = (IMessageActivity)activityInstance.Activity;
                Activity activity = activityInstance.Activity;
                IMessagingInternalService messagingService = activityInstance.WorkflowInstance.Engine.GetServiceWithCheck<IMessagingInternalService>();

                var recipientSet = new RecipientSet();
                // A null FromRecipients is allowed and leaves the set empty, so the service then
                // receives an empty source set.
                if (operationContext.FromRecipients != null)
                {
                    foreach (Recipient recipient in operationContext.FromRecipients)
                    {
                        recipientSet.Recipients.Add(recipient);
                    }
                }

                Message message = operationContext.Message;
                // The behavior type is copied only when the instance already has message
                // instances; it comes from the first one, and otherwise the message's recipient
                // sets keep their own values.
                if (activityInstance.MessagesInstances.Any())
                {
                    Guid messageBehaviorType = activityInstance.MessagesInstances.First().MessageBehaviorType;
                    // One behavior identifier is swapped for another before it is applied; every
                    // other value passes through unchanged.
                    if (messageBehaviorType == new Guid("af9b7db7-ef8d-41c7-b8d6-4dd212252978")) {
                        messageBehaviorType = new Guid("ed598f50-f934-4efa-8c80-eb2707b99d02");
                    }

                    // The message is taken as owner and attached to a short-lived context built
                    // from the activity's context; that context is disposed once every recipient
                    // set of the message has the behavior type.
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

                // The static callback plus the operation context as state lets the callback
                // recover the typed context by casting state back to T.
                messagingService.ReassignMessageInstances(activityInstance, message, recipientSet, ReassignMessageCallBack, operationContext);
            }
            finally
            {
                // In finally so the instance is flagged modified even if the messaging service
                // throws.
                activityInstance.SetModified();
            }
        }

        /// <summary>
        /// Runs with the instances chosen for reassignment; state must be the T passed in
        /// ExecuteActivity, or the cast fails.
        /// </summary>
        private static void ReassignMessageCallBack(ReadOnlyCollection<MessageInstance> messageInstancesToReassign, object state)
        {
            T operationContext = (T)state;
            ActivityInstance activityInstance = operationContext.ActivityInstance;
            IMessageActivity messageActivity = (IMessageActivity)activityInstance.Activity;
            // Task input data is deleted only for task messages and only when the caller did not
            // ask to keep it.
            if (messageActivity.Message is Task && !operationContext.KeepRecipientInputData)
            {
                ReassignOrRecallTaskDataManager.DeleteTaskData(messageInstancesToReassign, activityInstance);
            }

            // The caller's optional callback runs after the cleanup and gets the same instance
            // list and state.
            if (operationContext.ReassignCallback != null)
            {
                operationContext.ReassignCallback(messageInstancesToReassign, state);
            }
        }

        /// <summary>
        /// Checked in order, and the first failing rule sets the exception and stops the check.
        /// </summary>
        private class ReassignMessagePolicy : IOperationPolicy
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

                if (!message.SupportsDynamicSettings || !message.DynamicSettings.AllowReassign)
                {
                    exception = ThrowUtilEx.MessageReassignOperationIsNotSupported();
                    return false;
                }

                // A null, zero or negative FetchedById counts as not fetched; only a positive id
                // blocks reassignment.
                if (activityInstance.FetchedById != null && activityInstance.FetchedById > 0)
                {
                    exception = ThrowUtilEx.OperationOnActivityInstanceIsNotAllowedWhenFetched();
                    return false;
                }

                return true;
            }
        }
    }
}
