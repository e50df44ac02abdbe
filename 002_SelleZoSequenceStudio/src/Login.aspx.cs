/*
 * Code-behind for a login form that signs the user in on postback. If sign-in fails, it redirects
 * to the page stored under the "Main.aspx" application alias. On success, GetUser saves the
 * browser's GMT offset through the OBS service, then registers a startup script that opens the
 * "Default.aspx" alias. The alias is opened in a new window only for IE below 7 with
 * OpenInNewWindow set to "yes", and in the current window otherwise.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Studio
{
	public class Login : Page
	{
		private const string MAIN_PAGE = "main.aspx";

		protected System.Web.UI.WebControls.ImageButton ImageButton1;
		protected System.Web.UI.WebControls.TextBox txtUserName;
		protected System.Web.UI.WebControls.Label lblValidate;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox txtResolution;
		protected System.Web.UI.WebControls.TextBox txtUserGMT;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(IsPostBack) {
				// The form's user name and password sign in (no authentication provider of the engine reads them).
				if(AuthenticationManager.Login(txtUserName.Text, txtPassword.Text) == false) {
					// Passing false to Redirect lets the page finish its lifecycle instead of
					// aborting the thread.
					Response.Redirect(Application["Main.aspx"].ToString(), false);
				}
				else {
					GetUser();
				}
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		private void GetUser() 
		{			
			try
			{		
				// int.Parse throws on a non-numeric resolution, which sends control to the catch
				// before any GMT update.
				string resolution = (int.Parse(txtResolution.Text) > 600) ? "H" : "L" ;
				string userGMT = txtUserGMT.Text;

				AuthenticatedUser user = WorkflowEngineHttpModule.Engine.GetCurrentUser();
				IObsService obs = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>();
				// double.Parse uses the invariant culture, so the decimal separator is a dot.
				obs.UpdateUserGMT(user.UserId, double.Parse(userGMT, System.Globalization.CultureInfo.InvariantCulture));

				// An empty alias means Application_Start did not store the aliases, so a notice is
				// written instead of the navigation script.
				if(Util.NVL(Application["Default.aspx"], string.Empty) == string.Empty) 
				{
					Response.Write("<div align=\"center\" style=\"font-size:14px; font-weight:bold\">Application data has been lost.<br>Please restart the application or contact your system administrator<br><br><img src=\"images/newLogo.jpg\" border=\"0\" align=\"bottom\"><br>The Sequence team.</div>"); 
					return;
				}
	
				string openInNewIE = "no";
				// The setting is read only for IE below version 7; a missing setting yields null,
				// which takes the default branch.
				if((Request.Browser.Browser=="IE")&&(Request.Browser.MajorVersion<7))
				{
					openInNewIE = WebConfigurationManager.AppSettings["OpenInNewWindow"];
				}

				// Both branches register under key "Scr1", and only one runs per request.
				switch(openInNewIE) {
					case ("yes"):
                        this.ClientScript.RegisterStartupScript(typeof(Page), "Scr1", "<Script language=javascript> {iTop = window.top.screen.availHeight;	iLeft = window.top.screen.availWidth;newwindow=window.open ('" + Application["Default.aspx"] + "','_blank','menubar=yes,toolbar=0,personalbar=no,status=no,resizable=yes,top=0,left=0,height='+iTop+',width='+iLeft);newwindow.resizeTo(iLeft,iTop);newwindow.moveTo(0,0); window.opener=top; top.closeDialog(window); }</Script>");
						break;
					case ("no"):
					default:
                        this.ClientScript.RegisterStartupScript(typeof(Page), "Scr1", "<Script language=javascript> {iTop = window.top.screen.availHeight;	iLeft = window.top.screen.availWidth;window.location.href = '" + Application["Default.aspx"] + "'; window.resizeTo(iLeft,iTop); window.moveTo(0,0); }</Script>");
						break;
				}
			}
			catch(Exception ex)
			{
				// The message test keeps the redirect's own thread abort from being logged.
				if (ex.Message != "Thread was being aborted.")
				{
					Util.LogError(ex, "Login.aspx", "GetUser");

					// Redirect with true aborts the thread, so the Response.End below is reached
					// only for that abort message.
					Response.Redirect(MAIN_PAGE, true);
				}

				Response.End();
			}
		}
	}
}
