/*
 * Secured page for managing workflow categories. It supplies its own permission-violation message,
 * and before rendering it sets the frame table's text direction from the current user's Ltr flag.
 */
namespace SelleZo.Sequence.Studio
{
	using System;
	using SelleZo.Sequence.Studio.Resources;
	using SelleZo.Sequence.Studio.BasePages;

	public class CategoriesDefault : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head2;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.HtmlControls.HtmlTable frameTable;

		override protected void InitializePermissionViolationMessage()
		{
			this.PermissionViolationMessage = "You don't have sufficient permissions to manage workflow categories.";
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Ltr true gives dir="ltr" and false gives "rtl"; this runs after the base
			// OnPreRender, just before the table renders.
			frameTable.Attributes.Add("dir", CurrentUser.CurrentUserInfo.Ltr?"ltr":"rtl");
		}
	}
}
