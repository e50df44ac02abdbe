namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
	public partial class ErrorHandling
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

		protected global::System.Web.UI.HtmlControls.HtmlTitle titlePage;

		protected global::System.Web.UI.HtmlControls.HtmlForm form1;

		protected global::System.Web.UI.ScriptManager ScriptManager1;

		protected global::SelleZo.Sequence.Web.UI.DataManagerControlProxy dataManager;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.HelpLinkButton helpLinkButton;

		protected global::System.Web.UI.UpdatePanel UpdatePanel1;

		protected global::SelleZo.Rad.Web.UI.RadComboBox viewTypeDropDown;

		protected global::SelleZo.Rad.Web.UI.RadNumericTextBox instanceIdTextBox;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox workflowSpaceDropDown;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsWorkflowSpaces;

		protected global::SelleZo.Rad.Web.UI.RadDatePicker CreatedFrom;

		protected global::SelleZo.Rad.Web.UI.RadDatePicker CreatedTo;

		protected global::SelleZo.Rad.Web.UI.RadDatePicker UpdatedFrom;

		protected global::SelleZo.Rad.Web.UI.RadDatePicker UpdatedTo;

		protected global::System.Web.UI.WebControls.LinkButton btnReset;

		protected global::System.Web.UI.WebControls.Button btnFilter;

		protected global::System.Web.UI.WebControls.CompareValidator CreatedFromValidator;

		protected global::System.Web.UI.WebControls.CompareValidator CreatedToValidator;

		protected global::System.Web.UI.WebControls.CompareValidator UpdatedFromValidator;

		protected global::System.Web.UI.WebControls.CompareValidator UpdatedToValidator;

		protected global::System.Web.UI.WebControls.LinkButton imgRetry;

		protected global::System.Web.UI.WebControls.LinkButton imgResume;

		protected global::System.Web.UI.WebControls.LinkButton imgDelete;

		protected global::System.Web.UI.WebControls.LinkButton imgAbort;

		protected global::System.Web.UI.WebControls.LinkButton imgEvent;

		protected global::System.Web.UI.UpdatePanel updatePanel;

		protected global::SelleZo.Rad.Web.UI.RadGrid instancesGridView;

		protected global::System.Web.UI.WebControls.ObjectDataSource dsInstances;

		protected global::System.Web.UI.HtmlControls.HtmlInputHidden instancesListHidden;
	}
}
