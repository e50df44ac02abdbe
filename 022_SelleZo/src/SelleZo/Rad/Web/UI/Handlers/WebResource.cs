using System.Web;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The library's web resource handler (registered as "SelleZo.Rad.Web.UI.WebResource.axd"):
    /// hands a request to the handler its "type" query value names (the async upload's, the image
    /// editor's), else writes the combined scripts. Unlike <see cref="WebResourceSession"/> it runs
    /// without session state.
    /// </summary>
    public class WebResource : IHttpHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public virtual void ProcessRequest(HttpContext context)
        {
            if (!new HandlerRouter().ProcessHandler(context))
            {
                CombinedScriptWriter.WriteCombinedScriptFile(this, context);
            }
        }
    }
}
