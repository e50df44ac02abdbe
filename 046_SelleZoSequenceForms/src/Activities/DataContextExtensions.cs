/*
 * Extension methods that route SubmitChanges calls made on a data context or a manager to the
 * form-specific or the task-specific manager, and throw when the manager is not of the needed
 * kind. The overloads taking a context pass that context's Manager and the context itself as the
 * only change set. The manager-only overloads pass a null context array. Form submissions end in
 * FormActivityDataContextManager.SubmitChanges and task submissions in
 * TaskActivityDataContextManager.SubmitChanges.
 */
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Forms.Activities
{
    public static class DataContextExtensions
    {
        public static void SubmitChanges(this DataContext context, bool forceCloseActivity)
        {
            Guard.ArgumentNotNull("context", context);

            SubmitChanges(context.Manager, forceCloseActivity, context);
        }

        public static void SubmitChanges(this DataContext context, bool forceCloseTask, bool forceCloseActivity)
        {
            Guard.ArgumentNotNull("context", context);

            SubmitChanges(context.Manager, forceCloseTask, forceCloseActivity, context);
        }

        public static void SubmitChanges(this DataContextManager manager, bool forceCloseActivity)
        {
            // The null literal binds to the params array itself, so contexts arrives as null, not
            // as an empty array.
            SubmitChanges(manager, forceCloseActivity, null);
        }

        public static void SubmitChanges(this DataContextManager manager, bool forceCloseTask, bool forceCloseActivity)
        {
            SubmitChanges(manager, forceCloseTask, forceCloseActivity, null);
        }

        public static void SubmitChanges(this DataContextManager manager, bool forceCloseActivity, params DataContext[] contexts)
        {
            Guard.ArgumentNotNull("manager", manager);
            
            var formManager = manager as FormActivityDataContextManager;

            if (formManager == null)
                throw ThrowUtil.DataContextManagerDoesNotBelongToActivityInstance();

            // The one flag fills both the close and the redirect arguments, so forcing the
            // activity closed also forces a redirect.
            formManager.SubmitChanges(forceCloseActivity, forceCloseActivity, contexts);
        }

        public static void SubmitChanges(this DataContextManager manager, bool forceCloseTask, bool forceCloseActivity, params DataContext[] contexts)
        {
            // forceCloseAllTasks is always false on this path.
            SubmitChanges(manager, forceCloseTask, false, forceCloseActivity, contexts);
        }

        public static void SubmitChanges(this DataContextManager manager, bool forceCloseTask, bool forceCloseAllTasks, bool forceCloseActivity, params DataContext[] contexts)
        {
            Guard.ArgumentNotNull("manager", manager);

            var taskManager = manager as TaskActivityDataContextManager;

            if (taskManager == null)
                throw ThrowUtil.DataContextManagerDoesNotBelongToTaskInstance();

            // forceCloseActivity is passed twice and fills the last two flag arguments of the task
            // manager's call.
            taskManager.SubmitChanges(forceCloseTask, forceCloseAllTasks, forceCloseActivity, forceCloseActivity, contexts);
        }
    }
}
