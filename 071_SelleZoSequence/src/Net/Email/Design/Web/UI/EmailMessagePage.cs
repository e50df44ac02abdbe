/*
 * Base page for email dialogs that finds the EmailMessage being edited from the activityId query
 * value. The id is parsed to a Guid and the activity is looked up in the workflow. Its Message is
 * returned when that activity is an EmailActivity.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Runtime;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WorkflowObjectBrowser;
using SelleZo.Sequence.Net.Email.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class EmailMessagePage : WorkflowPageBase<EmailMessage>
    {
        public const string ActivityIdKey = "activityId";

        System.Guid ActivityId
        {
            get
            {
                System.Guid activityId = System.Guid.Empty;
                string activityIdText = Request.QueryString[ActivityIdKey];
                GuidUtil.TryParse(activityIdText, out activityId);
                return activityId;
            }
        }

        protected override EmailMessage GetWorkflowElement(IWorkflowDesignService service)
        {
            if (ActivityId != System.Guid.Empty)
            {
                SelleZo.Sequence.Activity activity = Workflow.GetActivity(ActivityId);
                if (activity != null && activity is EmailActivity)
                {
                    return ((EmailActivity)activity).Message;
                }
            }
            // The result is null when the id is Guid.Empty, when no activity has that id, or when
            // the activity is not an EmailActivity.
            return null;
        }
    }
}
