/*
 * Previews a distribution list for an activity instance. Just before rendering, it publishes the
 * workflow, activity, activity instance and workflow instance identifiers as global JavaScript
 * variables for client script.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Design.Rendering;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Text;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.PageElements;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class DistibutionListPreview : ActivityInstancePreviewBasePage
    {
        protected ListBox lstResults;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage DistributionListPreviewPage;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var workflowId = \"{0}\";\n\t", WorkflowId);
            sb.AppendFormat("var activityId = \"{0}\";\n\t", ActivityId);
	        // With no activity instance the null-conditional gives null, which the format writes
	        // as nothing, so the variable becomes "".
	        sb.AppendFormat("var activityInstanceId = \"{0}\";\n\t",  ActivityInstance?.Id);
            sb.AppendFormat("var workflowInstanceId = \"{0}\";\n\t", WorkflowInstanceId);
            sb.Append("//-->\n</script>");

            // Registered under the key "Vars", so the block is emitted at most once per request.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Vars", sb.ToString());
        }
    }
}
