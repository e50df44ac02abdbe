/*
 * Withdraws an activity's message instances from a given set of recipients. Two policies guard it:
 * an authorization check for the remove-recipient action, then RecallMessagePolicy, which refuses
 * disabled messages, messages without dynamic recall, and fetched instances. ExecuteActivity
 * gathers the recipients into a RecipientSet and hands them to the messaging service with a static
 * callback and the context as state. The callback deletes task data for task messages and then
 * calls the context's own callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    internal sealed class RecallMessageOperationHandler<T> : ActivityOperationHandler<T>
        where T : ActivityOperationContext, IRecallMessageOperationContext
    {
        public RecallMessageOperationHandler()
        {
            var policies = new List<IOperationPolicy>();
            policies.Add(new ActivityAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.RemoveRecipient));
            policies.Add(new RecallMessagePolicy());

            // Read-only wrapper keeps the two checks fixed, authorization first.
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
                IMessagingInternalService messagingService = activityInstance.WorkflowInstance.Engine.GetServiceWithCheck<IMessagingInternalService>();

                var recipientSet = new RecipientSet();
                // Recipients is read without a null check, so the context must supply a
                // collection; an empty one gives an empty set.
                foreach (Recipient recipient in operationContext.Recipients)
                {
                    recipientSet.Recipients.Add(recipient);
                }

                // The context doubles as state so the static callback can cast it back to T.
                messagingService.RecallMessageInstances(activityInstance, recipientSet, RecallMessageCallBack, operationContext);
            }
            finally
            {
                // Runs even when the recall throws, so the instance is always flagged modified.
                activityInstance.SetModified();
            }
        }

        private static void RecallMessageCallBack(ReadOnlyCollection<MessageInstance> messageInstancesToRecall, object state)
        {
            T operationContext = (T)state;
            ActivityInstance activityInstance = operationContext.ActivityInstance;
            IMessageActivity messageActivity = (IMessageActivity)activityInstance.Activity;
            // Unlike reassign, there is no option to keep input data: every recalled task loses
            // its data.
            if (messageActivity.Message is Task)
            {
                ReassignOrRecallTaskDataManager.DeleteTaskData(messageInstancesToRecall, activityInstance);
            }

            // The optional caller callback gets the same recalled instances and state after the
            // cleanup.
            if (operationContext.RecallCallback != null)
            {
                operationContext.RecallCallback(messageInstancesToRecall, state);
            }
        }

        private class RecallMessagePolicy : IOperationPolicy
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

                if (!message.SupportsDynamicSettings || !message.DynamicSettings.AllowRecall)
                {
                    exception = ThrowUtilEx.MessageRecallOperationIsNotSupported();
                    return false;
                }

                // Any non-zero FetchedById blocks the recall, negative values included; null and
                // zero count as not fetched.
                if (activityInstance.FetchedById != null && activityInstance.FetchedById != 0)
                {
                    exception = ThrowUtilEx.OperationOnActivityInstanceIsNotAllowedWhenFetched();
                    return false;
                }

                return true;
            }
        }
    }
}
