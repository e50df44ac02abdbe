/*
 * HTTP handler that redirects every request to the ViewFile page two folders up, keeping the
 * original query string unchanged.
 */
using System.Web;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public class RedirectViewFile:IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string Qry=context.Request.Url.Query;
            context.Response.Redirect("../../_layouts/ViewFile.aspx" + Qry, true);
        }
        public bool IsReusable
        {
            get { return false; }
        }

    }


}
