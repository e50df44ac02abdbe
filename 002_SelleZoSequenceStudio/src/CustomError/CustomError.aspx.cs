using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.CustomError
{
	/// <summary>
	/// Page shown when an unhandled error occurs.
	/// </summary>
	public class Custom_Error : System.Web.UI.Page
	{
		// Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
		protected HtmlControl HtmlTag;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
    	protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblSubTitle;
		
		protected System.Web.UI.WebControls.Label lblDetailsTitle;
		protected System.Web.UI.WebControls.Label lblDetails;
	
		/// <summary>
		/// Fills the page's labels with the details of the last error.
		/// </summary>
		/// <param name="e">
		/// A EventArgs object contains the event data.
		/// </param>
		protected override void OnLoad(EventArgs e)
		{
            lblTitle.Text = Resources.RsText.SequenceEncountersProblemsDisplayingPage;
            lblSubTitle.Text = Resources.RsText.TryAgainOrContactAdministrator;
            lblDetailsTitle.Text = Resources.RsText.ErrorDetails;
            HtmlTag.Attributes["dir"] = GlobalizationInfo.Current.UICulture.TextInfo.IsRightToLeft ? "rtl" : "ltr";
			try
			{
				Exception myException  = Server.GetLastError();
				// Server name, local address and client address together decide whether the
				// request comes from the server itself, which alone is shown the exception source.
				string strServerName = Request.ServerVariables["SERVER_NAME"].ToLower();
				string strServerIP = Request.ServerVariables["LOCAL_ADDR"];
				string strClientIP = Request.ServerVariables["REMOTE_ADDR"];
				string strMessage = null;
				// A message passed in the request takes priority over the server's last error; the
				// exception text is used only when no such message is given.
				if(myException != null && string.IsNullOrEmpty(Request["errorMessage"]))
				{
					strMessage = myException.Message;
					// An exception without an inner exception throws here, and the catch below
					// then replaces all details with a fixed text.
					lblDetails.Text += Server.HtmlEncode(myException.InnerException.ToString());
					lblDetails.Text = lblDetails.Text + "<br/>" + Server.HtmlEncode(myException.Message);
					if( (strServerName == "localhost" || strServerIP == strClientIP) && myException.Source != string.Empty )
						lblDetails.Text = lblDetails.Text + "<br/>" + Server.HtmlEncode(myException.Source);
				}
				else
				{
					strMessage = Request["errorMessage"];
					if (!string.IsNullOrEmpty(strMessage))
					{
						// The message is encoded first and only then has its line breaks turned
						// into markup, so the added breaks survive while the rest stays inert.
						strMessage = Server.HtmlEncode(strMessage).Replace("\n", "<br/>");
						lblDetails.Text += strMessage;
					}
					else
						lblDetails.Text = "Critical Error";
				}

                
			}
			catch
			{
                lblDetails.Text = "Critical Error";
			}
		}
	}
}
