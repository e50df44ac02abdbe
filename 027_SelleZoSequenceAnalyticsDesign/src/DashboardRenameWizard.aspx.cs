/*
 * Page code for the rename dialog. On first load it copies the name and ids from the query-string
 * options into the rename form. On OK, when validation passed, it writes a script that returns the
 * new name as the dialog result and closes the window.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Analytics.Design
{
	public partial class DashboardRenameWizard : SequencePage
	{
		/// <summary>
		/// Builds new options from the query on every access.
		/// </summary>
		DashboardRenameWizardOptions Options { get { return new DashboardRenameWizardOptions(this, Request.Url.Query); } }

		DashboardRenameForm RenameForm { get { return RenameWizard.ActivePage.FindControl<DashboardRenameForm>("RenameForm"); } }

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);

			if (!Page.IsPostBack)
			{
				var renameControl = RenameForm;

				renameControl.DashabordName = Options.Name;
				renameControl.WorkflowSpaceId = Options.WorkflowSpaceId;
				renameControl.DashboardId = Options.DashboardId;
			}
		}

		protected void OnOkButtonClick(object sender, System.EventArgs e)
		{
			// Returning leaves the page to render again with the validators' messages.
			if (!Page.IsValid)
				return;

			// Set the return value and close the dialog
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("window.returnValue=");
			// The name is encoded as a JavaScript string literal before being written into the
			// script.
			Response.Write(JsUtil.EncloseJsValueString(RenameForm.DashabordName));
			Response.Write(";\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}
	}
}
