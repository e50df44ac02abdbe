/*
 * Wizard dialog page that places solution views in WizardContent, offers its validation summary to
 * the designer host as a service, and closes itself after a successful save.
 */
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
	public partial class SolutionConfigurationWizard : SolutionPageBase<Solution>
	{
		protected override Control ViewPlaceHolder
		{
			get { return WizardContent; }
		}

		public override void OnHostCreated()
		{
			base.OnHostCreated();
			// Registered after the base call has set up the host, keyed by the ValidationSummary
			// type.
			Host.AddService(typeof(ValidationSummary), PageValidationSummary);
		}

		protected override void SaveAndClose()
		{
			// When TrySave fails, no script is registered and the dialog stays open.
			if(TrySave())
			{
				var script = "refreshOpenerPage(); top.closeDialog(window);";
				Page.ClientScript.RegisterStartupScript(typeof(global::System.Web.UI.Page), "closeWindow", script, true);
			}
		}
	}
}
