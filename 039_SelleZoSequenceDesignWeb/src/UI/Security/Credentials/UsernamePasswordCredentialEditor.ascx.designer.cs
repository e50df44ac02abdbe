namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
    public partial class UsernamePasswordCredentialEditor
    {
        protected global::System.Web.UI.WebControls.Label NameLabel;

        protected global::System.Web.UI.WebControls.TextBox NameTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator NameRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.CustomValidator NameCustomValidator;

        protected global::System.Web.UI.WebControls.Label UsernameLabel;

        protected global::System.Web.UI.WebControls.TextBox UserNameTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator UsernameRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.Label PasswordLabel;

        protected global::System.Web.UI.WebControls.TextBox PasswordTextBox;

        protected global::System.Web.UI.WebControls.Label ConfirmLabel;

        protected global::System.Web.UI.WebControls.TextBox ConfirmTextBox;

        protected global::System.Web.UI.WebControls.HiddenField CredentialId;

        protected global::System.Web.UI.WebControls.CompareValidator PasswordCompareValidator;
    }
}
