using System;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.ActivityMessages;
using SelleZo.Sequence.Forms.Activities.Operations;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Data.Modeling;
using SelleZo.Sequence.Forms.Linq;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Work;
using SelleZo.Sequence.Xml;
using SelleZo.Sequence.Forms.Config;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Activities;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.Activities
{
    /// <summary>
    /// Runs operations on one form activity instance: creating data contexts, checking permission
    /// and submitting.
    /// </summary>
    public class FormActivityExecutor : ActivityExecutor<FormActivity>, IEntityBoundActivityExecutor
    {
        /// <summary>
        /// One handler is shared by every executor; it is used both to check and to run the submit.
        /// </summary>
        private static SubmitFormOperationHandler submitHandler;

        static FormActivityExecutor()
        {
            submitHandler = new SubmitFormOperationHandler();
        }

        public FormActivityExecutor(ActivityInstance activityInstance) 
            : base(activityInstance)
        {
        }

        /// <summary>
        /// Creates a data context manager that can be used when creating runtime expressions, 
        /// queries or get and update the values of the form. 
        /// </summary>
        /// <returns>A new data context manager.</returns>
        public DataContextManager CreateDataManager()
        {
            // Passes this executor so the manager can submit; the cast to IFormDefinition
            // throws at runtime if the activity is not a form.
            return new FormActivityDataContextManager(
                ((IFormDefinition)this.ActivityInstance.Activity).DataModel,
                this);
        }

        /// <summary>
        /// Creates a data context that can be used to query data.
        /// </summary>
        /// <returns>A new data context.</returns>
        public DataContext CreateDataContext()
        {
            // Each call builds a fresh manager, so contexts from separate calls do not share
            // pending changes.
            return CreateDataManager().GetDataContext();
        }

        /// <summary>
        /// Checks if the current user can submit changes to the activity instance.
        /// </summary>
        /// <returns>True if the current user can submit else false.</returns>
        public bool CanSubmitChanges()
        {
            var context = new ActivityOperationContext(submitHandler, this.ActivityInstance);
            return this.CanExecuteOperation(context);
        }

        /// <summary>
        /// Submits the pending changes based on the specified data context manager.
        /// </summary>
        /// <param name="dataManager">The data context manager with the pending changes to submit.</param>        
        /// <param name="forceCloseActivity"><c>True</c> if the form should be closed, <c>False</c> if the activity is not to be closed.</param>
        public void SubmitChanges(DataContextManager dataManager, bool forceCloseActivity)
        {
            // Redirect follows the close flag: closing the form also redirects.
            SubmitChanges(dataManager, forceCloseActivity, forceCloseActivity);
        }

        public void SubmitChanges(DataContextManager dataManager, bool forceCloseActivity, bool forceRedirect)
        {
            SubmitChanges(dataManager, null, forceCloseActivity, forceRedirect);
        }

        internal void SubmitChanges(DataContextManager dataManager, DataContext[] changes, bool forceCloseActivity, bool forceRedirect)
        {
            // Argument order is redirect first, then close, the reverse of this method's
            // parameters.
            SubmitFormOptions options = new SubmitFormOptions(forceRedirect, forceCloseActivity);
            this.SubmitChanges(dataManager, changes, options);
        }

        internal void SubmitChanges(DataContextManager dataManager, DataContext[] changes, SubmitFormOptions submitOptions)
        {
            // The final true lets a null manager through; the cast below then passes null to the
            // operation context.
            Guard.ArgumentIsOfType("dataManager", typeof(FormActivityDataContextManager), dataManager, true);

            var context = new SubmitFormOperationContext(submitHandler, this.ActivityInstance,
                (FormActivityDataContextManager)dataManager,
                changes,
                submitOptions.ForceCloseActivity,
                submitOptions.ForceRedirect);

            this.ExecuteOperation(context);
        }

        /// <summary>
        /// Returns an executor for the given form activity instance identifier.
        /// </summary>
        /// <param name="activityInstanceId">The form activity identifier.</param>
        /// <returns>An executor for the form that was found.</returns>
        public static FormActivityExecutor GetExecutor(long activityInstanceId)
        {
            return GetExecutor(activityInstanceId, WorkflowRuntime.Engine);
        }

        /// <summary>
        /// Returns an executor for the given form activity instance identifier.
        /// </summary>
        /// <param name="activityInstanceId">The form activity identifier.</param>
        /// <param name="engine">The engine that is to be used.</param>
        /// <returns>An executor for the form that was found.</returns>
        public static FormActivityExecutor GetExecutor(long activityInstanceId, IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("engine", engine);

            var workflowExecutionService = engine.GetServiceWithCheck<IWorkflowExecutionService>();

            // The instance is not checked to be a form activity here; a mismatch shows up only
            // later, on use.
            ActivityInstance instance = workflowExecutionService.GetActivityInstance(activityInstanceId);

            return new FormActivityExecutor(instance);
        }

        #region IEntityBoundActivityExecutor Members

        void IEntityBoundActivityExecutor.SubmitChanges(DataContextManager dataManager, object submitArgument)
        {
            // Takes either an options object or a comma-separated string such as "1,..." meaning
            // close and redirect.
            SubmitFormOptions submit = submitArgument as SubmitFormOptions;
            if (submit == null)
                submit = SubmitFormOptions.Parse(submitArgument as string);
            this.SubmitChanges(dataManager, null, submit);
        }

        #endregion

        public class SubmitFormOptions
        {
            private bool forceRedirect;
            private bool forceCloseActivity;

            public SubmitFormOptions(bool forceRedirect, bool forceCloseActivity)
            {
                this.forceRedirect = forceRedirect;
                this.forceCloseActivity = forceCloseActivity;
            }
            
            public bool ForceRedirect
            {
                get
                {
                    return this.forceRedirect;
                }
            }

            public bool ForceCloseActivity
            {
                get
                {
                    return this.forceCloseActivity;
                }
                set
                {
                    this.forceCloseActivity = value;
                }
            }

            /// <summary>
            /// Only the first comma field counts: "1" sets both flags, anything else including null
            /// or empty sets neither. Example: "1,0" gives close and redirect, "0,1" gives neither.
            /// </summary>
            internal static SubmitFormOptions Parse(string submit)
            {
                bool bEnd = false;

                if (!String.IsNullOrEmpty(submit))
                {
                    if (submit.Split(',')[0] == "1")
                    {
                        bEnd = true;
                    }
                }

                return new SubmitFormOptions(bEnd, bEnd);
            }
        }
    }
}
