/*
 * Secured page hosting the workflow category tree. It sets the workflow-category
 * permission-violation message and declares head, form and IFrame1 handles; Page_Load is empty.
 */
namespace SelleZo.Sequence.Studio.Tables.WFCategories
{
	using System;
	using System.Web.UI;
	using SelleZo.Sequence.Studio.Resources;
	using SelleZo.Sequence.Studio.BasePages;

	public class CategoriesTree : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl IFrame1;

		override protected void InitializePermissionViolationMessage()
		{
			this.PermissionViolationMessage = "You don't have sufficient permissions to manage workflow categories.";
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
