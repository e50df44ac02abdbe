namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class AddSubForm
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm f1;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell Select;
		protected global::System.Web.UI.WebControls.DropDownList FormsName;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell NoSubTd;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell subFormTd;
		protected global::System.Web.UI.WebControls.Button btnAdd;
	}
}
