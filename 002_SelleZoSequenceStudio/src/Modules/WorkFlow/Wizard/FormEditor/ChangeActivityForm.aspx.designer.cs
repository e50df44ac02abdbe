namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class ChangeActivityForm
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.ScriptManager PageScriptManager;
		protected global::System.Web.UI.HtmlControls.HtmlInputText txtText;
		protected global::System.Web.UI.WebControls.RadioButton radioType1;
		protected global::System.Web.UI.WebControls.RadioButton radioType2;
		protected global::System.Web.UI.WebControls.RadioButton radioType3;
		protected global::System.Web.UI.UpdatePanel formPanel;
		protected global::System.Web.UI.WebControls.Label lblFormsListTitle;
		protected global::System.Web.UI.WebControls.Panel pnlNewForm;
		protected global::System.Web.UI.WebControls.Panel pnlDuplicateForm;
		protected global::SelleZo.Rad.Web.UI.RadComboBox WorkflowSpaceListComboBox;
		protected global::SelleZo.Rad.Web.UI.RadComboBox WorkflowListComboBox;
		protected global::SelleZo.Rad.Web.UI.RadComboBox FormListComboBox;
		protected global::System.Web.UI.WebControls.Panel pnlUseExistingForm;
		protected global::System.Web.UI.WebControls.DropDownList ddlCurrentFormList;
		protected global::System.Web.UI.HtmlControls.HtmlInputHidden txtFormId;
		protected global::System.Web.UI.HtmlControls.HtmlInputHidden txtActivityId;
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton btnNext;
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton btnBack;
	}
}
