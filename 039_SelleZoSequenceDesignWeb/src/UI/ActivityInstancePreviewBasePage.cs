using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using System;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// Defines a base class for all workflow preview pages.
    /// </summary>
    public class ActivityInstancePreviewBasePage : ActivityPage
    {
     
        /// <summary>
        /// A value of -1 means no id has been set. These ids are filled from the query string in
        /// OnPreInit.
        /// </summary>
        private long workflowInstanceId = -1;
        private long activityInstanceId = -1;
        private bool workflowInstanceIdChanged;
        private bool activityInstanceChanged;
        private WorkflowInstance workflowInstance;
        private ActivityInstance activityInstance;

        /// <summary>
        /// Gets or sets the workflow instance id.
        /// </summary>
        public long WorkflowInstanceId
        {
            get
            {
                return this.workflowInstanceId;
            }
            set
            {
                this.workflowInstanceId = value;
                this.workflowInstanceIdChanged = true;
            }
        }

        /// <summary>
        /// Gets the workflow instance. 
        /// </summary>
        public virtual WorkflowInstance WorkflowInstance
        {
            get
            {
                // The instance is loaded only after the id setter has run, and it is not loaded
                // again when the cached instance already has that id.
                if (workflowInstanceIdChanged)
                {
                    if (workflowInstance == null || workflowInstance.Id != this.workflowInstanceId)
                    {
                        var instance = WorkflowElementHelper.GetWorkflowInstance(this.workflowInstanceId);

                        this.workflowInstance = instance;
                        this.workflowInstanceIdChanged = false;
                    }
                }

                return workflowInstance;
            }
        }

        /// <summary>
        /// Gets or sets the activity instance id.
        /// </summary>
        public long ActivityInstanceId
        {
            get
            {
                return this.activityInstanceId;
            }
            set
            {
                this.activityInstanceId = value;
                this.activityInstanceChanged = true;
            }
        }

        /// <summary>
        /// Gets the activity instance. 
        /// </summary>
        public ActivityInstance ActivityInstance
        {
            get
            {
                if (this.activityInstanceChanged)
                {
                    // Once an activity id has been set, the instance is fetched again on every
                    // access.
                    this.activityInstance = WorkflowElementHelper.GetActivityInstance(this.activityInstanceId);
                }
                return this.activityInstance;
            }
        }

        /// <summary>
        /// <see cref="System.Web.UI.Page.OnPreInit"/> documentation.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            long id;
            // The activity id is read only when a valid workflow instance id is present. An
            // activity id that fails to parse leaves -1.
            if (Request["workflowInstanceId"] != null && long.TryParse(Request["workflowInstanceId"], out id))
            {
                this.WorkflowInstanceId = id;

                long activityInstanceId;
                if (long.TryParse(Request["activityInstanceId"], out activityInstanceId))
                {
                    this.ActivityInstanceId = activityInstanceId;
                }
           }

            // The ids are set before the base PreInit runs, so the base page logic already sees
            // them.
            base.OnPreInit(e);
        }

        /// <inheritdoc />
        protected override bool IsAccessAllowed()
        {
            // The base check runs first, and short-circuiting skips loading the instance when it
            // fails. Without a valid workflowInstanceId, WorkflowInstance is null and access is denied.
            return base.IsAccessAllowed() && this.WorkflowInstance != null && this.WorkflowInstance.AuthorizationContext.CheckAccess(WorkflowRuntimeAuthorizedActions.ViewInstance);
        }
    }
}
