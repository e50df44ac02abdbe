using System.Collections.Generic;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms.Activities.Operations;
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Activities.Operations;

namespace SelleZo.Sequence.Forms.Activities
{
    public class TaskActivityExecutor : ActivityExecutor<TaskActivity>, IMessageActivityExecutor
    {
        /// <summary>
        /// The operation handlers are static and shared by every executor, one per operation type.
        /// </summary>
        static IOperationHandler sendTaskHandler = MessageActivityOperationHandlerFactory.CreateSendMessageOperationHandler<SendTaskOperationContext>();
        static IOperationHandler recallTaskHandler = MessageActivityOperationHandlerFactory.CreateRecallMessageOperationHandler<RecallTaskOperationContext>();
        static IOperationHandler reassignTaskHandler = MessageActivityOperationHandlerFactory.CreateReassignMessageOperationHandler<ReassignTaskOperationContext>();

        #region Constructor

        public TaskActivityExecutor(ActivityInstance activityInstance)
            : base(activityInstance)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <returns></returns>
        public Task CreateTask()
        {
            // This builds a copy of the activity's task from the current instance. Callers change
            // recipients on this copy before sending it.
            return (Task)((TaskActivity)ActivityInstance.Activity).Task.CreatePopupMessageFromCurrent(ActivityInstance);
        }

        /// <summary>
        /// Determines whether task can be sent.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the task can be sent otherwise <c>false</c>.
        /// </returns>
        public bool CanSendTask()
        {
            var context = new ActivityOperationContext(sendTaskHandler, ActivityInstance);
            return CanExecuteOperation(context);
        }

        /// <summary>
        /// Sends the task.
        /// </summary>
        /// <param name="recipients">The recipients.</param>
        public void SendTask(IEnumerable<Recipient> recipients)
        {
            SendTask(recipients, false);
        }

        /// <summary>
        /// Sends the task.
        /// </summary>
        /// <param name="recipients">The recipients.</param>
        /// <param name="useMultiInstancing">if set to <c>true</c> [use multi instancing].</param>
        public void SendTask(IEnumerable<Recipient> recipients, bool useMultiInstancing)
        {
            Guard.ArgumentNotNull("recipients", recipients);

            // The copied task's recipients are replaced by one set holding exactly the given
            // recipients. An empty sequence yields an empty set.
            Task task = CreateTask();
            task.Recipients.Clear();
            RecipientSet recipientSet = new RecipientSet();
            task.Recipients.Add(recipientSet);

            RecipientCollection target = recipientSet.Recipients;
            foreach (var recipient in recipients)
            {
                target.Add(recipient);
            }

            SendTask(task, useMultiInstancing);
        }

        /// <summary>
        /// Sends the task.
        /// </summary>
        /// <param name="task">The task.</param>
        public void SendTask(Task task)
        {
            SendTask(task, false);
        }

        /// <summary>
        /// Sends the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="useMultiInstancing">if set to <c>true</c> [use multi instancing].</param>
        public void SendTask(Task task, bool useMultiInstancing)
        {
            Guard.ArgumentNotNull("task", task);

            bool isMultiInstancing = false;
            // Multiple instancing is used only when the caller asks for it and the activity is
            // configured for it. Instancing already reports single instancing when a queue is
            // present.
            if (useMultiInstancing)
            {
                isMultiInstancing = ((TaskActivity)ActivityInstance.Activity).Instancing == TaskActivityInstancing.MultipleInstancing;
            }

            var context = new SendTaskOperationContext(sendTaskHandler, ActivityInstance, task, isMultiInstancing);
            ExecuteOperation(context);
        }

        /// <summary>
        /// Determines whether the task instance can be recalled.
        /// </summary>
        /// <returns></returns>
        public bool CanRecallTask()
        {
            var context = new ActivityOperationContext(recallTaskHandler, ActivityInstance);
            return CanExecuteOperation(context);
        }

        /// <summary>
        /// Recalls the specified recipients.
        /// </summary>
        /// <param name="recipients">The recipients.</param>
        public void RecallTask(IEnumerable<Recipient> recipients)
        {
            RecallTask(recipients, false);
        }

        /// <summary>
        /// Recalls the task.
        /// </summary>
        /// <param name="recipients">The recipients.</param>
        /// <param name="keepRecipientInputData">if set to <c>true</c> [keep recipient input data].</param>
        public void RecallTask(IEnumerable<Recipient> recipients, bool keepRecipientInputData)
        {
            Guard.ArgumentNotNull("recipients", recipients);

            var context = new RecallTaskOperationContext(recallTaskHandler, ActivityInstance, recipients, null);
            ExecuteOperation(context);
        }

        /// <summary>
        /// Determines whether the task can be reassigned.
        /// </summary>
        /// <returns></returns>
        public bool CanReassignTask()
        {
            var context = new ActivityOperationContext(reassignTaskHandler, ActivityInstance);
            return CanExecuteOperation(context);
        }

        /// <summary>
        /// Reassigns the task.
        /// </summary>
        /// <param name="fromRecipients">The from recipients.</param>
        /// <param name="toRecipients">To recipients.</param>
        public void ReassignTask(IEnumerable<Recipient> fromRecipients, IEnumerable<Recipient> toRecipients)
        {
            ReassignTask(fromRecipients, toRecipients, false);
        }

        /// <summary>
        /// Reassigns the task.
        /// </summary>
        /// <param name="fromRecipients">The from recipients.</param>
        /// <param name="toRecipients">To recipients.</param>
        /// <param name="keepRecipientInputData">if set to <c>true</c> [keep recipient input data].</param>
        public void ReassignTask(IEnumerable<Recipient> fromRecipients, IEnumerable<Recipient> toRecipients, bool keepRecipientInputData)
        {
            Guard.ArgumentNotNull("fromRecipients", fromRecipients);
            Guard.ArgumentNotNull("toRecipients", toRecipients);

            ActivityInstance activityInstance = ActivityInstance;
            // The new recipients go on a copy of the current task, not on the activity's
            // design-time task.
            Task newTask = (Task)((IMessageActivity)activityInstance.Activity).Message.CreatePopupMessageFromCurrent(activityInstance);
            newTask.Recipients.Clear();
            RecipientSet recipients = new RecipientSet();
            if (toRecipients != null)
            {
                foreach (var recipient in toRecipients)
                {
                    recipients.Recipients.Add(recipient);
                }
            }
            // The new task always carries exactly one recipient set, which may be empty.
            newTask.Recipients.Add(recipients);

            ReassignTask(fromRecipients, newTask, keepRecipientInputData);
        }

        /// <summary>
        /// Reassigns the task.
        /// </summary>
        /// <param name="fromRecipients">The from recipients.</param>
        /// <param name="task">The task.</param>
        public void ReassignTask(IEnumerable<Recipient> fromRecipients, Task task)
        {
            ReassignTask(fromRecipients, task, false);
        }

        /// <summary>
        /// Reassigns the task.
        /// </summary>
        /// <param name="fromRecipients">The from recipients.</param>
        /// <param name="task">The task.</param>
        /// <param name="keepRecipientInputData">if set to <c>true</c> [keep recipient input data].</param>
        public void ReassignTask(IEnumerable<Recipient> fromRecipients, Task task, bool keepRecipientInputData)
        {
            Guard.ArgumentNotNull("fromRecipients", fromRecipients);
            Guard.ArgumentNotNull("task", task);

            var context = new ReassignTaskOperationContext(reassignTaskHandler, ActivityInstance, fromRecipients, task, keepRecipientInputData, null);
            ExecuteOperation(context);
        }

        #endregion

        #region Static methods

        public static TaskActivityExecutor GetExecutor(long activityInstanceId)
        {
            // This overload resolves the activity instance through the global workflow engine.
            return GetExecutor(activityInstanceId, WorkflowRuntime.Engine);
        }

        public static TaskActivityExecutor GetExecutor(long activityInstanceId, IWorkflowEngine engine)
        {
            return new TaskActivityExecutor(engine.GetServiceWithCheck<IWorkflowExecutionService>().GetActivityInstance(activityInstanceId));
        }

        #endregion

        Message IMessageActivityExecutor.CreateMessage()
        {
            return CreateTask();
        }

        bool IMessageActivityExecutor.CanSendMessage()
        {
            return CanSendTask();
        }

        void IMessageActivityExecutor.SendMessage(IEnumerable<Recipient> recipients)
        {
            SendTask(recipients);
        }

        void IMessageActivityExecutor.SendMessage(Message message)
        {
            // Messages that are not a Task are rejected here, before the cast.
            Guard.ArgumentIsOfType("message", typeof(Task), message);
            SendTask((Task)message);
        }

        bool IMessageActivityExecutor.CanRecallMessage()
        {
            return CanRecallTask();
        }

        void IMessageActivityExecutor.RecallMessage(IEnumerable<Recipient> recipients)
        {
            RecallTask(recipients);
        }

        bool IMessageActivityExecutor.CanReassignMessage()
        {
            return CanReassignTask();
        }

        void IMessageActivityExecutor.ReassignMessage(IEnumerable<Recipient> fromRecipients, IEnumerable<Recipient> toRecipients)
        {
            ReassignTask(fromRecipients, toRecipients);
        }

        void IMessageActivityExecutor.ReassignMessage(IEnumerable<Recipient> fromRecipients, Message message)
        {
            // The message must be a Task, because reassignment works on task copies only.
            Guard.ArgumentIsOfType("message", typeof(Task), message);
            ReassignTask(fromRecipients, (Task)message);
        }
    }
}
