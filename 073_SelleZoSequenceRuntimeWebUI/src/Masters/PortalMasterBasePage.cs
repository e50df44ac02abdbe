/*
 * Base master page that gives portal pages the signed-in user, a logout URL and a display name for
 * that user. The user comes from the workflow engine held by WorkflowEngineHttpModule, and the
 * logout URL comes from the authentication configuration.
 */
using SelleZo.Rad.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using System.Security.Principal;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security.Configuration;
using System.Web;

namespace SelleZo.Sequence.Runtime.Web.UI.Masters
{
    public class PortalMasterBasePage : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Each access asks the engine again and nothing is cached, so GetUserName makes several
        /// calls per use.
        /// </summary>
        protected AuthenticatedUser CurrentUser
        {
            get { return Engine.GetCurrentUser(); }
        }
        protected internal string LogoutLink
        {
            get
            {
                AuthenticationConfigurationSection auth = ConfigUtil.GetAuthentication();
                // Forms authentication is checked before claims. Forms uses its configured logout
                // URL or falls back to the default logoff page, claims returns its URL as
                // configured, and with neither enabled the result is null.
                if (auth.Forms.Enabled)
                {
                    if (!string.IsNullOrWhiteSpace(auth.Forms.Web.LogoutUrl))
                    {
                        return auth.Forms.Web.LogoutUrl;
                    }
                    return "~/Logoff.aspx";
                }
                if (auth.Claims.Enabled)
                {
                    return auth.Claims.LogoutUrl;
                }
                return null;
            }
        }

        public IWorkflowEngine Engine
        {
            get { return WorkflowEngineHttpModule.Engine; }
        }

        protected internal string GetUserName()
        {
            if (CurrentUser != null)
            {
                string name = CurrentUser.CurrentUserInfo.DisplayName;
                // When acting for someone else (the ids differ and the original id is positive),
                // the localized ByOnBehalf format gets the original user's name as argument 0 and
                // the current user's as argument 1.
                if (CurrentUser.UserId != CurrentUser.OriginalUserId && CurrentUser.OriginalUserId > 0)
                {
                    name = string.Format(RsManager.GetString("ByOnBehalf"), CurrentUser.OriginalUserInfo.DisplayName, CurrentUser.CurrentUserInfo.DisplayName);
                }
                return name;
            }
            else
            {
                // With no signed-in user the caller gets an empty string, not null.
                return string.Empty;
            }
        }
    }
}
