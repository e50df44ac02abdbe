/*
 * Wizard page whose create button first calls the client function AddJobDefinition with the
 * request hostName. The hostName is JavaScript-encoded so it is embedded as a string literal in
 * the click handler.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    public class CreateJobDefinitionWizard : SequencePage
    {
		protected System.Web.UI.UpdatePanel propertiesPanel;
		protected WizardForm WizardForm;
		protected WizardTemplatedPage WorkflowVariablesPage;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			Button button = WizardForm.ActivePage.FindControl<WizardButton>("CreateButton");
			button.OnClientClick = string.Format("return AddJobDefinition(\"{0}\");", AntiXss.JavaScriptEncode(Request["hostName"], false));
		}
    }
}
