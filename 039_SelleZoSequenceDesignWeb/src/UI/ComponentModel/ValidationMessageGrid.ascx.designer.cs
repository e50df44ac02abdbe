namespace SelleZo.Sequence.Design.Web.UI.ComponentModel
{
	public partial class ValidationMessageGrid
	{
		protected global::System.Web.UI.WebControls.Panel ValidationSuccessPanel;

		protected global::System.Web.UI.WebControls.Image Image1;

		protected global::System.Web.UI.WebControls.Literal ValidationSuccessText;

		protected global::System.Web.UI.WebControls.Panel ValidationMessagesGridPanel;

		protected global::System.Web.UI.WebControls.GridView ValidationMessagesGridView;
	}
}
