namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class FormLogin
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager scriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlTable mainTable;
        protected global::System.Web.UI.WebControls.Image imgLogo;
        protected global::System.Web.UI.WebControls.TextBox UserName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator UserNameReqFieldValidator;
        protected global::System.Web.UI.WebControls.TextBox Password;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator PasswordReqFieldValidator;
        protected global::System.Web.UI.WebControls.TextBox txtUserGMT;
        protected global::System.Web.UI.WebControls.Button SignInButton;
        protected global::System.Web.UI.WebControls.Label lblValidate;
    }
}
