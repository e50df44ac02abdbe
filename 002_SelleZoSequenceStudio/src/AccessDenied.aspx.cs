/*
 * Shows an access-denied page, ends the user's session and adds a theme stylesheet link to the
 * page head. The page title and message both use the global resource string "ItemDoesNotExist".
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Web.Utility;

    public partial class AccessDenied : Page
    {
        
        /// <summary>
        /// Both the page title and the Message element get the same resource text.
        /// </summary>
        protected override void OnPreLoad(EventArgs e)
        {
            var title = ((IServiceProviderEx)WorkflowRuntime.Engine).GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString("ItemDoesNotExist");
            Title = title;
            Message.InnerText = title;

            // Abandon drops this user's session state once the request ends, so the next request
            // starts a new session.
            Session.Abandon();
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);

            // This runs after every PreRender handler has finished, so these links are the last
            // controls added to the head before rendering.
            for (var i = 0; i < styleSheets.Count; i++)
            {
                this.RegisterStyleSheet(styleSheets[i]);
            }
        }

        private void RegisterStyleSheet(string path)
        {
            this.RegisterStyleSheet(path, string.Empty);
        }

        private void RegisterStyleSheet(string path, string id)
        {
            // A page without a server-side head gets no stylesheet, and no error is raised.
            if (this.Page.Header != null)
            {
                // An empty id skips the duplicate check, so links without an id are added every
                // time. A non-empty id is added only if no HtmlLink in the head already has that
                // ID.
                if (id == string.Empty || !this.Page.Header.Controls.OfType<HtmlLink>().Any(l => l.ID == id))
                {
                    var link = new HtmlLink { ID = id };
                    link.Attributes.Add("href", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(path));
                    link.Attributes.Add("type", "text/css");
                    link.Attributes.Add("rel", "stylesheet");
                    this.Page.Header.Controls.Add(link);
                }
            }
        }

        /// <summary>
        /// The stylesheet paths are relative to PathUtil.ThemePath and are added in list order.
        /// </summary>
        private readonly IList<string> styleSheets = new List<string>
            {
                PathUtil.ThemePath + "Flowtime/Portal.css",
            };
    }
}
