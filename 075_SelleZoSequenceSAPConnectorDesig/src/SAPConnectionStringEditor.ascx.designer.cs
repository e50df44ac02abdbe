namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    public partial class SAPConnectionStringEditor
    {
        protected global::System.Web.UI.WebControls.TextBox ClientTextBox;

        protected global::System.Web.UI.WebControls.TextBox UsernameTextBox;

        protected global::System.Web.UI.WebControls.TextBox PasswordTextBox;

        protected global::System.Web.UI.WebControls.PlaceHolder NewPasswordPlaceHolder;

        protected global::System.Web.UI.WebControls.TextBox NewPasswordTextBox;

        protected global::System.Web.UI.WebControls.TextBox LanguageTextBox;

        protected global::System.Web.UI.WebControls.TextBox ExtensionsTextBox;

        protected global::System.Web.UI.WebControls.RadioButton SingleAppServerRadioButton;

        protected global::System.Web.UI.WebControls.TextBox HostTextBox;

        protected global::System.Web.UI.WebControls.TextBox SystemNumberTextBox;

        protected global::System.Web.UI.WebControls.RadioButton LoadBalancingRadioButton;

        protected global::System.Web.UI.WebControls.TextBox MessageServerTextBox;

        protected global::System.Web.UI.WebControls.TextBox LogonGroupTextBox;

        protected global::System.Web.UI.WebControls.TextBox SIDTextBox;

        protected global::System.Web.UI.WebControls.RadioButton HttpUrlRadioButton;

        protected global::System.Web.UI.WebControls.TextBox HttpUrlTextBox;
    }
}
