/*
 * Ribbon for the administration area that fills in localized captions, the user's first name and
 * picture, and a logout link. OnPreRender does all of this after the base pre-render step, and
 * then SetLogoutPage picks the logout target from the authentication configuration.
 */
#region Imports

using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security.Configuration;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using Resources = SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web.Security;

#endregion Imports

namespace SelleZo.Sequence.Studio.Administration
{
    /// <summary>
    /// Represents administration ribbon.
    /// </summary>
    public class AdministrationRibbon: Ribbon
    {
        protected HtmlGenericControl RibbonHeader;

        protected HyperLink logo;

        protected HtmlGenericControl RibbonEnvironment;

        protected HtmlGenericControl EmployeeImage;

        protected Label welcomeLabel;

        protected HyperLink logoutLink;

        /// <summary>
        /// Gets the engine.
        /// </summary>
        /// <value>
        /// The current workflow engine.
        /// </value>
        public IWorkflowEngine Engine
        {
            get
            {
                // Read from the HTTP module each time; the ribbon keeps no engine reference of its
                // own.
                return WorkflowEngineHttpModule.Engine;
            }
        }

        /// <summary>
        /// Raises System.Web.UI.Control.PreRender event.
        /// </summary>
        /// <param name="e">An System.EventArgs object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.logo.ToolTip = Resources.RsText.Home;
            this.logoutLink.Text = Resources.RsText.Logout;
            this.logoutLink.ToolTip = Resources.RsText.LogoutToolTip;
            // The first name is HTML-encoded because it is user data written into markup.
            this.welcomeLabel.Text = Server.HtmlEncode(this.CurrentUser.CurrentUserInfo.FirstName);

            var userPictureService = this.Engine.GetService<IObsPictureService>();
            DateTime updateTime = userPictureService.GetUserPictureUpdatedAt(this.CurrentUser.UserId);
            // The picture update time, in ticks, is part of the URL, so the URL changes whenever
            // the picture does and a cached copy of the old image isn't reused.
            this.EmployeeImage.Style.Add(HtmlTextWriterStyle.BackgroundImage, String.Format("url('DisplayUserPicture.axd?userId={0}&width=30&height=30&updatedAt={1}');", this.CurrentUser.UserId, updateTime.Ticks));

            this.SetLogoutPage();
        }

        /// <summary>
        /// Sets the logout page.
        /// </summary>
        private void SetLogoutPage()
        {
            AuthenticationConfigurationSection authentication = ConfigUtil.GetAuthentication();
            // Forms authentication is checked first, so when both forms and claims are enabled,
            // the forms logout URL wins.
            if (authentication.Forms.Enabled)
            {
                // An empty or missing forms logout URL falls back to the built-in Logoff page.
                this.logoutLink.NavigateUrl = String.IsNullOrEmpty(authentication.Forms.Web.LogoutUrl) ? "~/Logoff.aspx" : authentication.Forms.Web.LogoutUrl;
            }
            else if (authentication.Claims.Enabled)
            {
                // When neither mode is enabled, NavigateUrl is left as it was, with no logout
                // target set here.
                this.logoutLink.NavigateUrl = authentication.Claims.LogoutUrl;
            }
        }
    }
}
