/*
 * Confirmation step for deleting a workflow category. It overrides the permission-violation
 * message and, on load, registers a startup script that calls DeleteConfirm with the localized
 * approval question.
 */
namespace SelleZo.Sequence.Studio.Tables.WFCategories
{
	using System;
	using System.Web.UI;
	using SelleZo.Sequence.Studio.Resources;
	using SelleZo.Sequence.Studio.BasePages;

	public class AskDeleteCategory : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		override protected void InitializePermissionViolationMessage()
		{
			this.PermissionViolationMessage = "You don't have sufficient permissions to delete a workflow category.";
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// RegisterStartupScript emits this at the end of the form, so the call runs after the
			// page's controls are rendered.
			this.RegisterStartupScript("",
				"<script type=\"text/javascript\">\n<!--\n\t"+
				"DeleteConfirm(\"" + RsAlerts.ApproveDeleteQuestion + "\");\n"+
				"//-->\n</script>\n");
		}
	}
}
