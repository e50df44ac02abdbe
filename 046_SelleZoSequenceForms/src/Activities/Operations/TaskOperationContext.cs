/*
 * Operation context that carries a task instance and takes its activity from that task's
 * ActivityInstance, so the task must not be null. The longer constructor also passes the
 * force-close-activity and force-redirect flags to the base context.
 */
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
    public class TaskOperationContext: ActivityOperationContext, ITaskOperationContext
    {
        private TaskInstance taskInstance;

        internal TaskOperationContext(IOperationHandler handler, TaskInstance taskInstance) :
            base(handler, taskInstance.ActivityInstance)
        {
            this.taskInstance = taskInstance;
        }

        internal TaskOperationContext(IOperationHandler handler, TaskInstance taskInstance, bool forceCloseActivity, bool forceRedirect) : 
            base(handler, taskInstance.ActivityInstance, forceCloseActivity, forceRedirect)
        {
            this.taskInstance = taskInstance;
        }

        public TaskInstance TaskInstance => this.taskInstance;
    }
}
