namespace SelleZo.Sequence.Studio.Tables
{
	public partial class EditColorList
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;

		protected global::System.Web.UI.ScriptManager ScriptManager1;

		protected global::System.Web.UI.HtmlControls.HtmlTable tblMain;

		protected global::System.Web.UI.HtmlControls.HtmlTableCell TOPTitle;

		protected global::System.Web.UI.UpdatePanel UpdatePanel1;

		protected global::System.Web.UI.WebControls.GridView colorGrid;

		protected global::System.Web.UI.HtmlControls.HtmlTableCell table5;

		protected global::System.Web.UI.HtmlControls.HtmlTable tableBottom;

		protected global::System.Web.UI.HtmlControls.HtmlTableCell tableBottomCell;

		protected global::System.Web.UI.WebControls.Button btnAdd;

		protected global::System.Web.UI.WebControls.Button btnClose;
	}
}
