/*
 * Handles the wizard's Update button: it finds the LinkPropertiesDetails control in the templated
 * page and calls Save. It then registers a startup script that hands "NewLinkId|SelectedLinkType"
 * to the opener and closes the dialog.
 */
namespace SelleZo.Sequence.AppStudio.Diagrams
{
    using System;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.WebControls;

    public partial class LinkPropertiesWizard : WorkflowPage
    {
        protected void Update_Click(object sender, EventArgs e)
        {
			try
			{
				LinkPropertiesDetails linkProperties = LinkPropertiesPage.FindControl<LinkPropertiesDetails>("linkPropertiesDetails");
				linkProperties.Save();
				// Save must run first, since it sets both values read here.
				string returnType = linkProperties.SelectedLinkType.ToString();
				string jsonStr = linkProperties.NewLinkId + "|" + returnType;

				// Register script to pass the selected data back to the parent window
				ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "CloseWindow",
					"var retValue = \"" + jsonStr + "\";\n" +
					"if (window.opener != null)\n" +
					"\twindow.opener.returnValue = retValue;\n" +
					"window.returnValue = retValue;\n" +
					"top.closeDialog(window);", true);
			}
			catch (Exception ex)
			{
				throw ex;
			}
        }
    }
}
