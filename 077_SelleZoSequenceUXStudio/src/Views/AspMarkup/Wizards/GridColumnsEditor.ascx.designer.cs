namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
	public partial class GridColumnsEditor
	{
		protected System.Web.UI.WebControls.ListBox lstAvailableColumns;

		protected System.Web.UI.WebControls.ImageButton ibtnAdd;

		protected System.Web.UI.WebControls.ListBox lstSelectedColumns;

		protected System.Web.UI.WebControls.Button btnSelectedColumnChanged;

		protected System.Web.UI.WebControls.ImageButton ibtnMoveUp;

		protected System.Web.UI.WebControls.ImageButton ibtnMoveDown;

		protected System.Web.UI.WebControls.ImageButton ibtnDelete;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.PropertyGrid propertyGrid;

		protected System.Web.UI.WebControls.Button btnConvertToTemplate;
	}
}
