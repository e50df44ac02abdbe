/*
 * Serves the forms login page. It refuses access when forms authentication is off and signs users
 * in through AuthenticationManager on submit. In pre-render it applies text direction, localized
 * placeholders, validator messages and button text.
 */
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Resources;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class FormLogin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on every request, postbacks included, so the page cannot be used while
            // forms authentication is disabled in configuration.
            if (!ConfigUtil.GetAuthentication().Forms.Enabled)
            {
                AuthenticationManager.RedirectToAccessDeniedPage();
            }
        }

        protected void loginButton_Click(object sender, EventArgs e)
        {
            // Stops when the required field validators failed, so no login is attempted with an
            // empty name or password.
            if (!Page.IsValid)
            {
                return;
            }

            string invalidCredentialsText = SetText("LoginValidationError", "Your Username or Password are wrong, please retype your username\\password and try again or contact your system administrator if the problem persist");

            try
            {
                // The cookie setting from forms configuration decides whether the login persists.
                bool persistPassword = ConfigUtil.GetAuthentication().Forms.Web.CookieEnabled;

                if (!AuthenticationManager.Login(UserName.Text, Password.Text, persistPassword))
                {
                    lblValidate.Text = invalidCredentialsText;
                }
            }
            catch (ArgumentException)
            {
                // An ArgumentException from Login gets the same message as wrong credentials.
                lblValidate.Text = invalidCredentialsText;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Used only for the user name placeholder; the other texts go through SetText.
            ResourceManager rmGlobal = ((IServiceProviderEx)WorkflowRuntime.Engine).GetService<IResourceManagerProvider>().GetGlobalResourceManager();
            base.OnPreRender(e);

            // handle IsRightToLeft
            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                mainTable.Style.Add("text-align", "right");
                mainTable.Style.Add("direction", "rtl");
            }
            else
            {
                // For left-to-right cultures only the alignment is set, and direction keeps its
                // default.
                mainTable.Style.Add("text-align", "left");
            }

            // handle Localization
            if (!IsPostBack)
            {
                // These are set only on the first request; on postbacks they rely on the controls'
                // view state to keep their values.
                UserName.Attributes.Add("placeholder", rmGlobal.GetString("FormLoginUserName"));
                Password.Attributes.Add("placeholder", SetText("FormLoginPassword", "Password"));
                UserNameReqFieldValidator.ErrorMessage = SetText("FormLoginUserNameError", "Username is required.");
                PasswordReqFieldValidator.ErrorMessage = SetText("FormLoginPasswordError", "Password is required.");
                SignInButton.Text = SetText("FormLoginButton", "Sign in");
            }
        }

        protected string SetText(string key, string defaultText)
        {
            return RsManager.GetString(key);
        }
    }
}
