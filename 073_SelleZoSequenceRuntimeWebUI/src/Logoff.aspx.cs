using System;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class Logoff : PortalBasePage
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Clearing the master after the base has set its default lets the page render
            // standalone.
            Page.MasterPageFile = string.Empty;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var text = RsManager.GetString("SessionLogout");
            Page.Title = text;
            Message.InnerText = text;

            // Logout runs after the text is prepared, so RsManager still resolves with the
            // signed-in user's culture.
            AuthenticationManager.Logout();
        }

        /// <summary>
        /// Overridden so that signed-out visitors are not redirected to the access denied page.
        /// </summary>
        protected override void EnsureAuthenticatedUser()
        {
            // do nothing in this page, since we can get there if we are authenticated and we are not
        }
    }
}
