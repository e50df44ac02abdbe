/*
 * Resource handler that first routes the request through this assembly's HandlerRouter, where
 * async uploads reach AsyncFileUploadHandler. When ProcessHandler reports the request unhandled,
 * it writes the combined script file instead.
 */
using System.Web;
using System.Security.Cryptography;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    using Rad.Web.UI;

    using SelleZo.Sequence.Forms.Web.UI.Controls;

    public class WebResource : global::SelleZo.Rad.Web.UI.WebResourceSession
    {
        public override void ProcessRequest(System.Web.HttpContext context)
        {
            bool processed = new HandlerRouter().ProcessHandler(context);

            if (!processed)
                SelleZo.Rad.Web.UI.CombinedScriptWriter.WriteCombinedScriptFile(this, context);
        }
    }
}
