/*
 * Base page for pages that work on a cached form design surface. It takes the surface id and etag
 * from the query string, lets in only logged-in users, and opens read or write FormDesignSession
 * objects for the current user.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Design;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    public class DesignSurfacePage : ComponentWizard<IFormViewTemplate>
    {
        protected virtual string DesignSurfaceId
        {
            get
            {
                // Null when the parameter is absent; it is passed on unchanged to the session
                // factory.
                return Request.QueryString["designSurfaceId"];
            }
        }

        protected virtual string ETag
        {
            get
            {
                return Request.QueryString["etag"];
            }
        }

        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }

        internal FormDesignSession CreateReadSession()
        {
            return FormDesignSession.CreateReadSession(DesignSurfaceId, ETag, this.CurrentUser.UserId);
        }

        /// <summary>
        /// Same arguments as the read session, but it asks for write access to the surface.
        /// </summary>
        internal FormDesignSession CreateWriteSession()
        {
            return FormDesignSession.CreateWriteSession(DesignSurfaceId, ETag, this.CurrentUser.UserId);
        }
    }
}
