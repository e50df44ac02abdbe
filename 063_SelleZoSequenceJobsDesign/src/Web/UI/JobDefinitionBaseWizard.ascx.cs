/*
 * Base wizard whose save-and-close, after a successful save, writes a small script page and ends
 * the response. The script refreshes the administration grid in the top frame if that frame
 * exists, then closes the dialog.
 */
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    public class JobDefinitionBaseWizard : ComponentWizard<JobDefinition>
    {
		/// <summary>
		/// Saves the control state and closes.
		/// </summary>
		protected override void SaveAndClose()
		{
			if (TrySave())
			{
				Response.Write("<html><head><script type=\"text/javascript\">\n<!--//\n");
				Response.Write("if (top.administrationFrame) top.administrationFrame.__doPostBack('RefreshGridLinkButton','');\n");
				Response.Write("top.closeDialog(window);\n");
				Response.Write("\n//-->\n</script></head><body></body></html>");

				Response.End();
			}
		}
    }
}
