/*
 * Shows a localized not-found message as both the page title and the body text during pre-load and
 * ends the visitor's session, then registers one theme stylesheet, chosen by an app setting,
 * during pre-render completion.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Runtime.Web.UI.Localization;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public class AccessDenied : RuntimeBasePage
    {
        #region Protected Properties

        /// <summary>
        /// The message label control.
        /// </summary>
        protected HtmlGenericControl Message;

        /// <summary>
        /// Gets the default value of Portal Name.
        /// </summary>
        public string DefaultPortalPrefix => ConfigurationManager.AppSettings["SelleZo.Sequence.Runtime.Web.UI.Masters.Portal"] ?? "Portal";

        #endregion Protected Properties

        #region Page Life Cycle Event

        protected override void OnPreLoad(EventArgs e)
        {
            var accessDenied = RsManager.GetString("ItemDoesNotExist");
            Title = accessDenied;
            Message.InnerText = accessDenied;

            // Page.Session throws when session state is unavailable, so checking the context's
            // session for null first avoids that before abandoning it.
            if (HttpContext.Current.Session != null)
            {
                Session.Abandon();
            }
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            // If the portal setting is absent and the theme path is "~/Themes/", this yields
            // "~/Themes/Flowtime/Portal.min.css".
            var stylesheetList = new List<string> { $"{PathUtil.ThemePath}Flowtime/{DefaultPortalPrefix}.min.css" };

            base.OnPreRenderComplete(e);

            for (var i = 0; i < stylesheetList.Count; i++)
            {
                RegisterStyleSheet(stylesheetList[i]);
            }
        }

        #endregion Page Life Cycle Event
    }
}
