/*
 * Common base for runtime pages. It resolves the workflow engine and current user, and sets the
 * request culture from query values or the user's stored culture. It also offers alignment strings
 * and registers stylesheet links in the page header. Output cache headers are written in
 * pre-render only when a subclass turns OutputCacheEnabled on.
 */
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public class RuntimeBasePage : SequencePageBase
    {
        /// <summary>
        /// Calls Engine.GetCurrentUser on every access; the code treats null as no signed-in user.
        /// </summary>
        protected AuthenticatedUser sequenceAuthenticated => Engine.GetCurrentUser();

        // By default disable ouput caching on the run time page.
        protected virtual bool OutputCacheEnabled => false;

        public bool LeftToRight => GlobalizationInfo.Current.IsLeftToRight;

        /// <summary>
        /// Gives "left" for left-to-right cultures and "right" otherwise, and UnAlign gives the
        /// opposite.
        /// </summary>
        public string Align => (LeftToRight) ? "left" : "right";

        public string UnAlign => (!LeftToRight) ? "left" : "right";

        protected IWorkflowEngine Engine => WorkflowEngineHttpModule.Engine;

        protected override void InitializeCulture()
        {
            base.InitializeCulture();

            var cultureCode = Request.QueryString["culture"];
            var uiCultureCode = Request.QueryString["uiculture"];

            try
            {
                // The user's culture is used only when the query names neither culture nor
                // uiculture. With no user and no query values, the else branch runs with both
                // codes empty.
                if (string.IsNullOrEmpty(cultureCode) && string.IsNullOrEmpty(uiCultureCode) && sequenceAuthenticated != null)
                {
                    if (sequenceAuthenticated.OriginalUserInfo.Culture == null)
                    {
                        GlobalizationContext.Create(LocalizationContext.Create());
                    }
                    else
                    {
                        // One culture name serves as both the format culture and the UI culture.
                        GlobalizationContext.Create(sequenceAuthenticated.OriginalUserInfo.Culture.Name, sequenceAuthenticated.OriginalUserInfo.Culture.Name);
                    }
                }
                else
                {
                    GlobalizationContext.Create(cultureCode, LocalizationContext.Create(uiCultureCode));
                }
            }
            catch
            {
                // ignored
            }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            if (OutputCacheEnabled)
            {
                InitOutputCache();
            }

            base.OnPreRender(e);
        }

        protected void RegisterStyleSheet(string path)
        {
            RegisterStyleSheet(path, string.Empty);
        }

        protected virtual void RegisterStyleSheet(string path, string id)
        {
            if (Page.Header != null)
            {
                // An empty id always adds a link. A non-empty id is added only if no HtmlLink
                // directly in the header already has that ID, so registering id "theme" twice
                // yields one link. Without a header nothing is added.
                if (id == string.Empty || !Page.Header.Controls.OfType<HtmlLink>().Any(l => l.ID == id))
                {
                    var link = new HtmlLink();

                    link.ID = id;
                    link.Attributes.Add("href", UrlUtility.GetFingerprint(path));
                    link.Attributes.Add("type", "text/css");
                    link.Attributes.Add("rel", "stylesheet");

                    Page.Header.Controls.Add(link);
                }
            }
        }

        protected virtual void InitOutputCache()
        {
            HttpContext context = Context;
            HttpCachePolicy cache = context.Response.Cache;

            // Overwrite the output cache default settings.
            cache.SetCacheability(HttpCacheability.Server);
            cache.SetNoStore();
            cache.SetExpires(context.Timestamp.AddDays(-1));
        }
    }
}
