/*
 * Narrows the workflow resolution to a single activity. It adds the activity id to the query and
 * looks that activity up inside the workflow the base class resolves.
 */
using System;
using System.Web;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web
{
    public class ActivityResolutionService : WorkflowResolutionService
    {
        private Guid activityId;

        public ActivityResolutionService(Guid activityId, Guid workflowId)
            : base(workflowId)
        {
            this.activityId = activityId;
        }

        #region WorkflowSpaceResolutionService
        /// <summary>
        /// Appends "&amp;activityId=" and the id in the default hyphenated Guid format to the base
        /// query, so the id can be parsed back by ActivityResolutionServiceFactory.
        /// </summary>
        public override string BaseQuery
        {
            get
            {
                return String.Concat(base.BaseQuery, "&activityId=", activityId.ToString());
            }
        }
        #endregion

        public override object GetRootComponent(IComponentDesignerHost host)
        {
            // If the base result is null or is not a Workflow, the method returns null rather than
            // throwing.
            Workflow workflow = base.GetRootComponent(host) as Workflow;
            if (workflow != null)
            {
                return workflow.GetActivity(activityId);
            }
            return null;
        }
    }
}
