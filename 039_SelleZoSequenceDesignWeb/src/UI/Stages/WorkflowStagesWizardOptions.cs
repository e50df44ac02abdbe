/*
 * Configures the modal dialog that opens WorkflowStagesWizard.aspx: a centered, resizable,
 * scrollable 650 by 550 pixel window without a status bar, with the workflow's Id passed as the
 * workflowId query value. The two-argument constructor passes an empty query.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Dialogs;

namespace SelleZo.Sequence.Design.Web.UI.Stages
{
	public class WorkflowStagesWizardOptions : ShowModalDialogOptions
	{
		public WorkflowStagesWizardOptions(Workflow workflow, Control owner)
			: this(workflow, owner, string.Empty)
		{
		}

        public WorkflowStagesWizardOptions(Workflow workflow, Control owner, string query)
            : base(owner)
        {
            Url = "~/Web/UI/Stages/WorkflowStagesWizard.aspx";
            Width = Unit.Pixel(650);
            Height = Unit.Pixel(550);
            Center = true;
            ShowStatusBar = false;
            Scrollable = true;
            Resizable = true;
            QueryString["workflowId"] = workflow.Id.ToString();
        }
	}
}
