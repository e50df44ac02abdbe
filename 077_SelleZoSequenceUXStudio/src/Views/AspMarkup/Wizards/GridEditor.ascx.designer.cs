namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
	public partial class GridEditor
	{
		protected System.Web.UI.WebControls.Panel panelTabsHolder;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.TabStrip tabs;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.TabStripItem tabColumns;

		protected System.Web.UI.WebControls.Label Label1;

		protected System.Web.UI.WebControls.MultiView GridView;

		protected System.Web.UI.WebControls.View ColumnsStep;

		protected System.Web.UI.UserControl columnsEditor;
	}
}
