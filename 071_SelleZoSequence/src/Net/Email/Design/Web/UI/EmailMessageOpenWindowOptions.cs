/*
 * Window settings that open the email message wizard for one activity as a centered, resizable,
 * scrollable 800 by 600 dialog.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Activities;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class EmailMessageOpenWindowOptions : OpenWindowOptions
    {
        public EmailMessageOpenWindowOptions(Activity activity, Control owner)
            : base(owner)
        {
            // The workflow and activity ids in the query string let the wizard page find the
            // activity it edits.
            Url = string.Format("~/Web/UI/NET/Email/EmailMessageWizard.aspx?workflowId={0}&activityId={1}", activity.Workflow.Id, activity.Id);
            Width = Unit.Pixel(800);
            Height = Unit.Pixel(600);
            Center = true;
            ShowStatusBar = false;
            Scrollable = true;
            Resizable = true;
            CancelPostBack = true;
        }
    }
}
