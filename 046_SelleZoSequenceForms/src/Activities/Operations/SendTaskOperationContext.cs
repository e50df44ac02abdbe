/*
 * Holds the handler, activity instance and task for a send operation, plus a multi-instancing flag
 * set once at construction; the task doubles as the interface's message.
 */
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
    public sealed class SendTaskOperationContext : ActivityOperationContext, ISendMessageOperationContext
    {
        private Task task;
        private bool useMultiInstancing;

        /// <summary>
        /// Delegates to the four-argument constructor with multi-instancing off.
        /// </summary>
        internal SendTaskOperationContext(IOperationHandler handler, ActivityInstance activityInstance, Task task)
            : this(handler, activityInstance, task, false)
        { }

        internal SendTaskOperationContext(IOperationHandler handler, ActivityInstance activityInstance, Task task, bool useMultiInstancing)
            : base(handler, activityInstance)
        {
            this.task = task;
            this.useMultiInstancing = useMultiInstancing;
        }

        public Task Task
        {
            get { return task; }
        }

        public bool UseMultiInstancing
        {
            get { return useMultiInstancing; }
        }

        /// <summary>
        /// Reachable only through the interface; returns the same task object, so Task must convert
        /// to Message.
        /// </summary>
        Message ISendMessageOperationContext.Message
        {
            get { return Task; }
        }
    }
}
