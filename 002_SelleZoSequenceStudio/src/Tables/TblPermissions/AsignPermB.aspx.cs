/*
 * EntityQueryPage holding only the frmPerm form field and an empty Page_Load.
 */
namespace SelleZo.Sequence.Studio.Tables.TblPermissions
{
	using System;
	using SelleZo.Sequence.Studio.BasePages;

	public class AsignPermB : EntityQueryPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmPerm;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
