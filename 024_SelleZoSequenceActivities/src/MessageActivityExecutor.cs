namespace SelleZo.Sequence.Activities
{
    using System.Collections.Generic;
    using SelleZo.Sequence.Activities.Operations;
    using SelleZo.Sequence.Activities.Utility;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Operations;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Provides an executor for an <see cref="IMessageActivity"/>.
    /// </summary>
    /// <typeparam name="T">The activity type.</typeparam>
    public class MessageActivityExecutor<T> : ActivityExecutor<T>, IMessageActivityExecutor where T : Activity, IMessageActivity
    {
        /// <summary>
        /// Defines the static member of the SendMessageOperationHandler.
        /// </summary>
        static IOperationHandler sendMessageHandler;

        /// <summary>
        /// Defines the static member of the RecallMessageOperationHandler.
        /// </summary>
        static IOperationHandler recallMessageHandler;

        /// <summary>
        /// Defines the static member of the ReassignMessageOperationHandler.
        /// </summary>
        static IOperationHandler reassignMessageHandler;

        /// <summary>
        /// Class constructor.
        /// </summary>
        static MessageActivityExecutor()
        {
            // These handlers are static, so each closed generic type T gets its own set, created
            // once and shared by all of that type's executors.
            sendMessageHandler = MessageActivityOperationHandlerFactory.CreateSendMessageOperationHandler<SendMessageOperationContext>();
            recallMessageHandler = MessageActivityOperationHandlerFactory.CreateRecallMessageOperationHandler<RecallMessageOperationContext>();
            reassignMessageHandler = MessageActivityOperationHandlerFactory.CreateReassignMessageOperationHandler<ReassignMessageOperationContext>();
        }

        /// <summary>
        /// Creates an instance of the <see cref="MessageActivityExecutor{T}"/> class based on the specified activity instance.
        /// </summary>
        /// <param name="activityInstance">The activity instance associated with this executor instance.</param>
        public MessageActivityExecutor(ActivityInstance activityInstance)
            : base(activityInstance)
        {
        }

        /// <summary>
        /// Creates a pop up message based on the underlying activity context.
        /// </summary>
        public Message CreateMessage()
        {
            // Each call builds a new message from the current state of the activity instance, so
            // changes made to it do not affect the activity's template.
            return ((IMessageActivity)ActivityInstance.Activity).Message.CreatePopupMessageFromCurrent(ActivityInstance);
        }

        /// <summary>
        /// Determines whether the underlying activity instance is valid for sending the associated message.
        /// </summary>
        public bool CanSendMessage()
        {
            // The check uses the same handler as SendMessage, but with a plain context that
            // carries no message.
            return CanExecuteOperation(new ActivityOperationContext(sendMessageHandler, ActivityInstance));
        }

        /// <summary>
        /// Sends a message from this activity instance to the specified recipients,
        /// using the underlying pop-up message as a template. Note that all existing
        /// recipients will be removed from the message prior to setting the specified ones.
        /// </summary>
        /// <param name="recipients">The recipients of the message.</param>
        public void SendMessage(IEnumerable<Recipient> recipients)
        {
            Guard.ArgumentNotNull("recipients", recipients);

            var message = CreateMessage();

            // Template recipients are cleared first, so only the recipients given are addressed;
            // they are placed together in one new RecipientSet.
            message.Recipients.Clear();

            var set = new RecipientSet();

            message.Recipients.Add(set);

            var col = set.Recipients;

            // The sequence is enumerated once here. An empty sequence still sends the message,
            // with one empty recipient set.
            foreach (var r in recipients)
                col.Add(r);

            SendMessage(message);
        }

        /// <summary>
        /// Sends a message from this activity instance to its recipients.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        public void SendMessage(Message message)
        {
            Guard.ArgumentNotNull("message", message);

            ExecuteOperation(new SendMessageOperationContext(sendMessageHandler, ActivityInstance, message));
        }

        /// <summary>
        /// Determines whether the underlying activity instance is valid for recalling a message.
        /// </summary>
        public bool CanRecallMessage()
        {
            return CanExecuteOperation(new ActivityOperationContext(recallMessageHandler, ActivityInstance));
        }

        /// <summary>
        /// Recalls messages sent by this activity instance.
        /// </summary>
        /// <param name="recipients">The recipients to recall from.</param>
        public void RecallMessage(IEnumerable<Recipient> recipients)
        {
            Guard.ArgumentNotNull("recipients", recipients);

            // The last constructor argument is always null on this path.
            ExecuteOperation(new RecallMessageOperationContext(recallMessageHandler, ActivityInstance, recipients, null));
        }

        /// <summary>
        /// Determines whether the underlying activity instance is valid for reassigning a message.
        /// </summary>
        public bool CanReassignMessage()
        {
            return CanExecuteOperation(new ActivityOperationContext(reassignMessageHandler, ActivityInstance));
        }

        /// <summary>
        /// Reassigns messages sent by this activity instance to another set of recipients.
        /// </summary>
        /// <param name="fromRecipients">The recipients to reassign from.</param>
        /// <param name="toRecipients">The new recipients.</param>
        public void ReassignMessage(IEnumerable<Recipient> fromRecipients, IEnumerable<Recipient> toRecipients)
        {
            Guard.ArgumentNotNull("fromRecipients", fromRecipients);
            Guard.ArgumentNotNull("toRecipients", toRecipients);

            var instance = ActivityInstance;
            var message = ((IMessageActivity)instance.Activity).Message.CreatePopupMessageFromCurrent(instance);

            message.Recipients.Clear();

            var recipientSet = new RecipientSet();

            // This null check never fails, because the guard above has already thrown on a null
            // toRecipients.
            if (toRecipients != null)
                foreach (var recipient in toRecipients)
                    recipientSet.Recipients.Add(recipient);

            // An empty toRecipients still adds one empty recipient set to the message.
            message.Recipients.Add(recipientSet);

            ReassignMessage(fromRecipients, message);
        }

        /// <summary>
        /// Reassigns messages sent by this activity instance to another set of recipients.
        /// </summary>
        /// <param name="fromRecipients">The recipients to reassign from.</param>
        /// <param name="message">The re-assginment message.</param>
        public void ReassignMessage(IEnumerable<Recipient> fromRecipients, Message message)
        {
            Guard.ArgumentNotNull("fromRecipients", fromRecipients);
            Guard.ArgumentNotNull("message", message);

            // The trailing argument is always null on this path, just as in RecallMessage.
            ExecuteOperation(new ReassignMessageOperationContext(reassignMessageHandler, ActivityInstance, fromRecipients, message, null));
        }


        /// <summary>
        /// Gets the message activity executor associated with the specified instance identifier.
        /// </summary>
        /// <typeparam name="TMessageActivity">The message activity type.</typeparam>
        /// <param name="activityInstanceId">The instance identifier.</param>
        public static MessageActivityExecutor<TMessageActivity> GetExecutor<TMessageActivity>(long activityInstanceId)
            where TMessageActivity : Activity, IMessageActivity
        {
            // The class's own T plays no part here; the executor returned is typed by
            // TMessageActivity.
            return MessageActivityExecutor<T>.GetExecutor<TMessageActivity>(activityInstanceId, WorkflowRuntime.Engine);
        }

        /// <summary>
        /// Gets the message activity executor associated with the specified instance identifier.
        /// </summary>
        /// <typeparam name="TMessageActivity">The message activity type.</typeparam>
        /// <param name="activityInstanceId">The instance identifier.</param>
        /// <param name="engine">The workflow engine.</param>
        public static MessageActivityExecutor<TMessageActivity> GetExecutor<TMessageActivity>(long activityInstanceId, IWorkflowEngine engine)
            where TMessageActivity : Activity, IMessageActivity
        {
            // GetServiceWithCheck fails when the engine has no execution service. The instance is
            // not checked here against TMessageActivity.
            var instance = engine.GetServiceWithCheck<IWorkflowExecutionService>().GetActivityInstance(activityInstanceId);
            return new MessageActivityExecutor<TMessageActivity>(instance);
        }
    }

    /// <summary>
    /// Provides an executor for an <see cref="MessageActivity"/>.
    /// </summary>
    public sealed class MessageActivityExecutor : MessageActivityExecutor<MessageActivity>
    {
        /// <summary>
        /// Creates an instance of the <see cref="MessageActivityExecutor"/> class based on the specified activity instance.
        /// </summary>
        /// <param name="activityInstance">The activity instance associated with this executor instance.</param>
        public MessageActivityExecutor(ActivityInstance activityInstance)
            : base(activityInstance)
        {
        }

        /// <summary>
        /// Gets the message activity executor associated with the specified instance identifier.
        /// </summary>
        /// <param name="activityInstanceId">The instance identifier.</param>
        public static MessageActivityExecutor GetExecutor(long activityInstanceId)
        {
            // Resolves against the ambient WorkflowRuntime.Engine; use the overload to pass a
            // specific engine.
            return GetExecutor(activityInstanceId, WorkflowRuntime.Engine);
        }

        /// <summary>
        /// Gets the message activity executor associated with the specified instance identifier.
        /// </summary>
        /// <param name="activityInstanceId">The instance identifier.</param>
        /// <param name="engine">The workflow engine.</param>
        public static MessageActivityExecutor GetExecutor(long activityInstanceId, IWorkflowEngine engine)
        {
            var instance = engine.GetServiceWithCheck<IWorkflowExecutionService>().GetActivityInstance(activityInstanceId);
            return new MessageActivityExecutor(instance);
        }
    }
}
