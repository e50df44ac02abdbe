/*
 * Wizard page for logged-in users that hosts the source editor options control inside its active
 * page. Finish saves the options and replies with a script that sets the dialog's return value to
 * 'refresh' and closes the dialog.
 */
using System;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.DesignerOptions
{
	public class SourceEditorOptionsWizard : SequencePage
	{
		protected WizardForm SourceEditorWizard;
		protected WizardTemplatedPage CustomSettingsPage;

		private SourceEditorOptions SourceEditorOptions
		{
			get
			{
				return SourceEditorWizard.ActivePage.FindControl<SourceEditorOptions>("SourceEditorOptions");
			}
		}

		protected void OnFinishButtonClick(object sender, EventArgs e)
		{
			this.SourceEditorOptions.SaveSettings();
			this.WriteResponse(true);
		}
		
		private void WriteResponse(bool refresh)
		{
			this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			this.Response.Write(string.Format("window.returnValue='{0}';", refresh ? "refresh" : string.Empty));
			this.Response.Write("\n");
			this.Response.Write("top.closeDialog(window)\n");
			this.Response.Write("\n//-->\n</script></head><body></body></html>");
			// Ending the response keeps the normal page markup from being written after the
			// script.
			this.Response.End();
		}
		
		protected override bool IsAccessAllowed()
		{
			return this.IsLoggedIn();
		}
	}
}
