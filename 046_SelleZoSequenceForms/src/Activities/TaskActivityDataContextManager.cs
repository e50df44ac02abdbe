/*
 * Ties the form data context manager to one task instance by passing the task's activity instance
 * to the base and keeping the task for its own services. It adds task-aware runtime expression,
 * system value and entity load option services to the base common services. Submitting goes
 * through a TaskExecutor, so only a manager built with an executor can submit. The entity load
 * behavior prefers a data source's secondary key fields over the base key fields.
 */
using System.Diagnostics.CodeAnalysis;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Forms.Diagnostics;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.Activities
{
    class TaskActivityDataContextManager : FormActivityDataContextManager
    {
        private TaskInstance taskInstance;
        private TaskExecutor executor;

        internal TaskActivityDataContextManager(DataModel primaryModel, TaskInstance taskInstance)
            : base(primaryModel, taskInstance.ActivityInstance)
        {
            // Stored for the runtime expression and system value providers created on request.
            this.taskInstance = taskInstance;
        }

        internal TaskActivityDataContextManager(DataModel primaryModel, TaskExecutor executor)
            : this(primaryModel, executor.TaskInstance)
        {
            this.executor = executor;
        }

        internal override void SubmitChanges(bool forceCloseActivity, bool forceRedirect, params DataContext[] contexts)
        {
            // The close-activity flag is passed as both the close-task and close-activity flags,
            // and close-all-tasks is always false; for example true, false becomes task true, all
            // tasks false, activity true, redirect false.
            SubmitChanges(forceCloseActivity, false, forceCloseActivity, forceRedirect, contexts);
        }

        internal void SubmitChanges(bool forceCloseTask, bool forceCloseAllTasks, bool forceCloseActivity, bool forceRedirect, params DataContext[] contexts)
        {
            // A manager made with only a task instance has no executor, so submitting through it
            // throws.
            if (executor == null)
            {
                throw ThrowUtil.DataContextManagerSubmitChangesCanNotBeCalledDirectly();
            }

            TaskExecutor.SubmitTaskOptions options = new TaskExecutor.SubmitTaskOptions(forceRedirect, forceCloseActivity, forceCloseTask, forceCloseAllTasks);
            executor.SubmitChanges(this, contexts, options);
        }

        protected override DataContextCommonServices CreateCommonServices()
        {
            // Wraps the base services so the task-specific registrations below sit on top of them.
            DataContextCommonServices commonServices = new DataContextCommonServices(base.CreateCommonServices());

            commonServices.AddService<RuntimeExpression>(CreateRuntimeExpression);
            commonServices.AddService<ISystemValueProvider>(CreateSystemValueProvider);
            commonServices.AddService<IEntityLoadOptionsBehavior>(CreateEntityLoadOptionsBehavior);

            return commonServices;
        }

        private RuntimeExpression CreateRuntimeExpression()
        {
            return RuntimeExpression.Create(taskInstance, base.ActivityInstance);
        }

        private ISystemValueProvider CreateSystemValueProvider()
        {
            return new TaskActivitySystemValueProvider(taskInstance);
        }

        private IEntityLoadOptionsBehavior CreateEntityLoadOptionsBehavior()
        {
            return new TaskActivityEntityLoadOptionsBehavior();
        }
    }

    internal class TaskActivityEntityLoadOptionsBehavior : EntityLoadOptionsBehavior
    {
        internal TaskActivityEntityLoadOptionsBehavior()
        {
        }

        protected override string[] GetSelectKeyDataFields(SelleZo.Sequence.Linq.LinqDataSourceDefinition ds)
        {
            string[] fields;

            if (!TryUseSecondaryKeyFields(ds, out fields))
            {
                fields = base.GetSelectKeyDataFields(ds);
            }

            return fields;
        }

        private bool TryUseSecondaryKeyFields(LinqDataSourceDefinition ds, out string[] secondaryKeyFields)
        {
            // The out value is set to the secondary keys even when false is returned, but
            // GetSelectKeyDataFields then replaces it with the base fields.
            secondaryKeyFields = ds.SecondaryKeyFields;

            if (secondaryKeyFields == null || secondaryKeyFields.Length == 0)
            {
                return false;
            }

            // A lone empty entry counts as no secondary key: {""} gives false and the base fields
            // are used, while {"Code"} or {"", "Code"} gives true.
            return (secondaryKeyFields.Length != 1 || !string.IsNullOrEmpty(secondaryKeyFields[0]));
        }
    }
}
