namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
	public partial class IconSelector
	{
		protected global::System.Web.UI.UpdatePanel IconSelectorUpdatePanel;

		protected global::System.Web.UI.WebControls.HiddenField IconHiddenField;

		protected global::System.Web.UI.WebControls.Label CurrentIconLabel;

		protected global::System.Web.UI.WebControls.Button SelectIconButton;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl IconsPanel;
	}
}
