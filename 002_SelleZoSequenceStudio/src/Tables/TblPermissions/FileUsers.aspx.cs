/*
 * EntityQueryPage that declares server handles for its form, a header cell, the group and user
 * containers, and the add and close buttons. It has no server logic, since Page_Load is empty.
 */
namespace SelleZo.Sequence.Studio.Tables.TblPermissions
{
	using System;
	using System.Data.SqlClient;
	using SelleZo.Sequence.Studio.BasePages;
	using SelleZo.Sequence.Studio.Resources;

	public class FileUsers : EntityQueryPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form;
		protected System.Web.UI.HtmlControls.HtmlTableCell topTableTdLeft;
		protected System.Web.UI.HtmlControls.HtmlGenericControl groupTable;
		protected System.Web.UI.HtmlControls.HtmlGenericControl userTable;
		protected System.Web.UI.HtmlControls.HtmlInputButton AddButton;
		protected System.Web.UI.HtmlControls.HtmlInputButton CloseButton;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
