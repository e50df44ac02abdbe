using System;
using System.IO;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The handler of the editor's and the spell checker's dialogs (registered as
    /// "SelleZo.Rad.Web.UI.DialogHandler.v8.aspx"): it serves the dialog user control named by the
    /// "DialogName" query value from the application's dialogs folder ("~/App_Data/RadDialogs") as a
    /// page; 404 when the folder holds no such dialog.
    /// </summary>
    public class DialogHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public const string DefaultDialogsPath = "~/App_Data/RadDialogs";

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string name = context.Request.QueryString["DialogName"];
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains(".."))
            {
                throw new HttpException(404, "No dialog named.");
            }
            string virtualPath = VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(DefaultDialogsPath), name + ".ascx");
            if (!File.Exists(context.Server.MapPath(virtualPath)))
            {
                throw new HttpException(404, "Dialog '" + name + "' not found.");
            }
            var page = new DialogPage(virtualPath);
            ((IHttpHandler)page).ProcessRequest(context);
        }

        /// <summary>The page a dialog user control is shown in.</summary>
        private sealed class DialogPage : Page
        {
            private readonly string controlPath;

            public DialogPage(string controlPath)
            {
                this.controlPath = controlPath;
            }

            protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);
                var form = new System.Web.UI.HtmlControls.HtmlForm();
                form.Controls.Add(LoadControl(controlPath));
                Controls.Add(form);
            }
        }
    }
}
