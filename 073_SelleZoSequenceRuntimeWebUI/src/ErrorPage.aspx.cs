/*
 * Shows an error page with a fixed failure image and, when the server still holds the last
 * unhandled exception, that exception's message.
 */
using System;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Runtime.Web.UI
{
	public partial class ErrorPage : System.Web.UI.Page
	{
		private string ImagesPath
		{
            get { return PathUtil.SharedResourcesVirtualPath + "Components/WorkflowExplorer/Images/notif_fail.gif"; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{

		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Exception exp = Server.GetLastError();
            imgError.ImageUrl = ImagesPath;
            if (exp != null)
            {
                // The message is HTML-encoded because exception text can contain markup.
                lblMessage.Text = Server.HtmlEncode(exp.Message);
            }
        }

        
    }
}
