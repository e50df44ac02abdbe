/*
 * ASP.NET application class for this web project; its start handler is empty, so startup adds
 * nothing here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

namespace SelleZo.Sequence.DataStreams.Design
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
        }
    }
}
