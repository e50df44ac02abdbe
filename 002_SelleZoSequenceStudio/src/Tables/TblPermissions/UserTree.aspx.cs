/*
 * EntityQueryPage that declares fields for permission-assignment controls: drop-downs, list boxes,
 * a message cell, buttons and a hidden input. Its Page_Load is empty, so no code here fills or
 * reads them.
 */
namespace SelleZo.Sequence.Studio.Tables.TblPermissions
{
	using System;
	using System.Web.UI;
	using SelleZo.Sequence.Studio.BasePages;
	using SelleZo.Sequence.Studio.Resources;
	using SelleZo.Sequence.Web.Security;


	public class UserTree : EntityQueryPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.HtmlControls.HtmlTableCell PermissionAssignmentforTable;
		protected System.Web.UI.WebControls.DropDownList SelectClass;
		protected System.Web.UI.WebControls.ListBox listbox6;
		protected System.Web.UI.WebControls.ListBox SelectDept;
		protected System.Web.UI.WebControls.ListBox selectOrg;
		protected System.Web.UI.HtmlControls.HtmlTableCell msg1;
		protected System.Web.UI.WebControls.DropDownList Perm;
		protected System.Web.UI.HtmlControls.HtmlInputButton ButClose;
		/// <summary>
		/// ButUpdate is a server Button, unlike the HTML close button, and this class wires no
		/// click handler to it.
		/// </summary>
		protected System.Web.UI.WebControls.Button ButUpdate;
		protected System.Web.UI.HtmlControls.HtmlInputHidden selectedSomething;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
