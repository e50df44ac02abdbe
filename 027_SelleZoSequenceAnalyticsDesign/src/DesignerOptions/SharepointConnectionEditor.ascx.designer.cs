namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionEditor
	{
		protected global::System.Web.UI.WebControls.TextBox SharepointConnectionNameTextBox;
		protected global::System.Web.UI.WebControls.CustomValidator SharepointConnectionNameValidator;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator SharepointConnectionRequiredValidator;
		protected global::System.Web.UI.WebControls.TextBox SharepointConnectionUrlTextBox;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator SharepointUrlRequiredValidator;
		protected global::System.Web.UI.WebControls.TextBox SharepointConnectionListNameTextBox;
		protected global::System.Web.UI.WebControls.DropDownList CredentialTypeDropDownList;
		protected global::System.Web.UI.WebControls.TextBox CredentialNameTextBox;
		protected global::System.Web.UI.WebControls.HiddenField CredentialNameHidden;
		protected global::System.Web.UI.WebControls.CustomValidator CrednetialNameValidator;
		protected global::System.Web.UI.WebControls.CustomValidator CredentialNameLengthValidator;
		protected global::System.Web.UI.WebControls.Button CredentialNameButton;
		protected global::System.Web.UI.WebControls.CheckBox SharepointConnectionRemoteCheckbox;
	}
}
