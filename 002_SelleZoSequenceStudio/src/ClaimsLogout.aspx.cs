/*
 * Ends a claims session and returns the browser to the sign-in page. Page_Load signs out of
 * WS-Federation, abandons the ASP.NET session and saves a freshly created session ID. It then
 * writes a client script straight into the response. The script either opens a full-screen window
 * and closes the current one, or navigates this window to ClaimsLogin.aspx with signout=true, and
 * a startup script with the same effect is also registered.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Text;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.SessionState;
    using System.Web.UI;

    using System.IdentityModel.Services; // WIF's FederatedAuthentication (Microsoft.IdentityModel.Web in WIF 3.5)

    public class ClaimsLogout : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            FederatedAuthentication.WSFederationAuthenticationModule.SignOut(true);
            var sessionIdManager = new SessionIDManager();
            this.Session.Abandon();
            // The new ID is created and saved after Abandon, so the next request does not carry
            // the abandoned session's ID.
            var oldId = sessionIdManager.CreateSessionID(this.Context);
            bool isAdd = false, isRedir = false;
            sessionIdManager.SaveSessionID(this.Context, oldId, out isRedir, out isAdd);
            // Defaults to "no"; only Internet Explorer below version 7 reads the OpenInNewWindow
            // setting.
            string openInNewWindow = "no";


            if (Request.Browser.Browser == "IE" &&
                Request.Browser.MajorVersion < 7)
            {
                // A missing setting yields null. Null or any value other than "yes" runs no
                // window-opening code, so Active_x stays true and the sign-in navigation is used.
                openInNewWindow = WebConfigurationManager.AppSettings["OpenInNewWindow"];
            }


            StringBuilder builder = new StringBuilder();
            builder.Append("<script type=\"text/javascript\">\n<!--\n\t");
            builder.Append("var iTop = window.top.screen.availHeight;\n\t");
            builder.Append("var iLeft = window.top.screen.availWidth;\n\t");

            bool Active_x = true;
            switch (openInNewWindow)
            {
                case "yes":
                    // Opens a full-screen window at a URL from application state and closes the
                    // current window; the startup script below does the same with another
                    // application entry.
                    builder.AppendFormat("var newwindow = window.open (\"{0}\",\"_blank\",\"location=yes,menubar=yes,toolbar=yes,personalbar=yes,status=yes,resizable=yes,top=0,left=0,height=\" + iTop + \",width=\" + iLeft);\n\t", this.Application["Main.aspx"]);
                    builder.Append("newwindow.resizeTo(iLeft,iTop);\n\t");
                    builder.Append("newwindow.moveTo(0,0);\n\t");
                    builder.Append("window.opener = top;\n\t");
                    builder.Append("window.close();\n");
                    this.Page.ClientScript.RegisterStartupScript(typeof(Page), "Scr1",
                        "<Script language=javascript> {iTop = window.top.screen.availHeight;\tiLeft = window.top.screen.availWidth;" +
                        "newwindow=window.open ('" + this.Application["Default.aspx"] + "','_blank',"
                        + "'menubar=yes,toolbar=0,personalbar=no,status=no,resizable=yes,top=0,left=0,"
                        + "height='+iTop+',width='+iLeft);newwindow.resizeTo(iLeft,iTop);newwindow.moveTo(0,0);"
                        + "window.opener=top;window.close(); }</Script>");
                    Active_x = false;
                    break;
                case "no":
                    Active_x = true;
                    break;
            }

            if (Active_x)
            {

                // The inline script goes to the sign-in page with signout=true, so a single
                // provider does not re-authenticate at once. The startup script registered next
                // points at the same sign-in page.
                builder.AppendFormat("window.location.href = \"{0}\";\n\t", this.Page.ResolveClientUrl("~/ClaimsLogin.aspx?signout=true"));
                builder.Append("window.resizeTo(iLeft,iTop);\n\t");
                builder.Append("window.moveTo(0,0);\n");
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Type), "Scr1",
                    "<Script language=javascript> {iTop = window.top.screen.availHeight;\tiLeft = window.top.screen.availWidth;"
                    + "window.location.href = '" + this.Page.ResolveClientUrl("~/ClaimsLogin.aspx?signout=true") + "'; window.resizeTo(iLeft,iTop); window.moveTo(0,0); }</Script>");
            }

            builder.Append("//-->\n</script>\n");
            // The script is written during Page_Load, so it comes before the page's rendered
            // markup.
            Response.Write(builder.ToString());
        }

    }
}
