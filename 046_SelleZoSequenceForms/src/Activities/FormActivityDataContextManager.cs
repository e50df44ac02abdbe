/*
 * Data context manager for one form activity instance that sends public submits through the form's
 * FormActivityExecutor, so that a save runs as a submit-form operation. The executor calls back
 * into SubmitChangesInternal to reach the base write. Its common services carry a runtime
 * expression and a system value provider, both bound to the same activity instance.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Linq;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Runtime;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Core;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Forms.Activities
{
    class FormActivityDataContextManager : DataContextManager
    {
        /// <summary>
        /// Null when the manager is built from an activity instance alone; in that case every
        /// SubmitChanges overload throws.
        /// </summary>
        private FormActivityExecutor executor;
        private ActivityInstance activityInstance;

        internal FormActivityDataContextManager(DataModel primaryModel, ActivityInstance activityInstance)
            : base(primaryModel, activityInstance.WorkflowInstance.Engine)
        {
            this.activityInstance = activityInstance;
        }

        internal FormActivityDataContextManager(DataModel primaryModel, FormActivityExecutor executor)
            : this(primaryModel, executor.ActivityInstance)
        {
            this.executor = executor;
        }

        protected ActivityInstance ActivityInstance
        {
            get
            {
                return this.activityInstance;
            }
        }

        public override void SubmitChanges()
        {
            // Both public overloads reach the executor with no forced close or redirect; a null
            // context array is passed on as it is.
            this.SubmitChanges(null);
        }

        public override void SubmitChanges(params DataContext[] contexts)
        {
            this.SubmitChanges(false, false, contexts);
        }

        internal virtual void SubmitChanges(bool forceCloseActivity, bool forceRedirect, params DataContext[] contexts)
        {
            if (this.executor == null)
                throw ThrowUtil.DataContextManagerSubmitChangesCanNotBeCalledDirectly();

            this.executor.SubmitChanges(this, contexts, forceCloseActivity, forceRedirect);
        }

        /// <summary>
        /// These write through the base DataContextManager directly and skip the executor, so they
        /// avoid the check that the public overloads make.
        /// </summary>
        internal virtual void SubmitChangesInternal()
        {
            base.SubmitChanges();
        }

        internal virtual void SubmitChangesInternal(params DataContext[] contexts)
        {
            base.SubmitChanges(contexts);
        }

        protected override DataContextCommonServices CreateCommonServices()
        {
            var services = new DataContextCommonServices(base.CreateCommonServices());

            // Registers factory methods rather than instances, so each service built is bound to
            // this manager's activity instance.
            services.AddService(CreateRuntimeExpression);
            services.AddService<ISystemValueProvider>(CreateSystemValueProvider);

            return services;
        }

        private RuntimeExpression CreateRuntimeExpression()
        {
            return RuntimeExpression.Create(this.activityInstance);
        }

        private ISystemValueProvider CreateSystemValueProvider()
        {
            return new FormActivitySystemValueProvider(this.activityInstance);
        }       
    }
}
