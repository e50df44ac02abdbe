/*
 * Extends the workflow-instance page so that a page addressed by an activity instance id gets its
 * activity instance, workflow instance and workflow from that record. Setting ActivityInstanceId
 * marks the instance for lookup. WorkflowInstance and Workflow are then derived from it, and each
 * falls back to the base page when no activity instance is found. Access is refused when the
 * lookup yields nothing.
 */
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.BasePages
{
    /// <summary>
    /// Base page for Activity Instance
    /// </summary>
    public class ActivityInstancePage : WorkflowInstancePage, IActivityPage<Activity>
    {
        /// <summary>
        /// Starts at -1 until a caller assigns an id. The lookup flag, not this value, decides
        /// whether ActivityInstance queries.
        /// </summary>
        private long activityInstanceId = -1;
        private bool activityInstanceChanged = false;
        private ActivityInstance activityInstance;
        protected bool activityIdChanged = false;


        public long ActivityInstanceId
        {
            get { return this.activityInstanceId; }
            set
            {
                this.activityInstanceId = value;
                activityInstanceChanged = true;
            }
        }

        public ActivityInstance ActivityInstance
        {
            get
            {
                // Once any id has been assigned the flag stays set, so every read performs the
                // lookup by id. Before that, the cached field is returned, and it starts out null.
                if (activityInstanceChanged)
                {
                    activityInstance = WorkflowElementHelper.GetActivityInstance(activityInstanceId);
                }

                return activityInstance;
            }
        }

        public override Workflow Workflow
        {
            get
            {
                if (this.WorkflowInstance != null)
                {
                    return this.WorkflowInstance.Workflow;
                }

                return base.Workflow;
            }
        }

        public override WorkflowInstance WorkflowInstance
        {
            get
            {
                // This reads the ActivityInstance property, so the instance is fetched from the id
                // when it has been set.
                ActivityInstance instance = this.ActivityInstance;
                if (instance != null)
                {
                    return instance.WorkflowInstance;
                }

                return base.WorkflowInstance;
            }
        }

        public Activity Activity
        {
            get
            {
                // Reads the cached field rather than the ActivityInstance property. It therefore
                // stays null until ActivityInstance has been read after an id was set, and
                // WorkflowInstance is one such reader.
                if (this.activityInstance != null)
                {
                    return this.activityInstance.Activity;
                }

                return null;
            }
        }

        /// <summary>
        /// Access is granted only when the activity instance lookup finds a record and the
        /// base page's access check passes.
        /// </summary>
        protected override bool IsAccessAllowed()
        {
            // The && short-circuits, so the base check never runs when the lookup returns null.
            return this.ActivityInstance != null && base.IsAccessAllowed();
        }
    }
}
