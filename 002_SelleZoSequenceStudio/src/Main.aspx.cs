/*
 * Code-behind for the main sign-in page. Signin_Click validates the two field groups, signs in
 * through AuthenticationManager, saves the GMT offset from txtUserGMT through the OBS service, and
 * registers a startup script that opens the "Default.aspx" application alias. The alias opens in a
 * new window only for IE below 7 with OpenInNewWindow set to "yes", and in the current window
 * otherwise. A failed sign-in shows the "LoginValidationError" resource text in lblValidate.
 * GetVirtualpath builds the absolute URL of the page's folder.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio
{
	public class Main : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.ScriptManager scriptManager1;
		protected System.Web.UI.HtmlControls.HtmlTable mainTable;
		protected System.Web.UI.WebControls.Image imgLogo;
		protected SelleZo.Rad.Web.UI.RadTextBox userName;
		protected System.Web.UI.HtmlControls.HtmlGenericControl passwordLabel;
		protected SelleZo.Rad.Web.UI.RadTextBox password;
		protected System.Web.UI.WebControls.TextBox txtUserGMT;
		protected System.Web.UI.WebControls.Button SignInButton;
		protected System.Web.UI.WebControls.Label lblValidate;
		protected System.Web.UI.WebControls.TextBox txtResolution;
		protected SelleZo.Rad.Web.UI.RadCodeBlock RadCodeBlock1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Points the label at the rendered password input, whose client ID can differ from its
			// server ID.
			passwordLabel.Attributes.Add("for", this.password.ClientID);
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}

		public string GetVirtualpath() 
		{
			string vPath;

			if(Request.IsSecureConnection)
			{
				vPath  = "https://" + Request.ServerVariables["SERVER_NAME"] + Request.ServerVariables["URL"];
			}
			else
			{
				vPath  = "http://" + Request.ServerVariables["SERVER_NAME"] + Request.ServerVariables["URL"];
			}
			
			vPath = vPath.Substring(0, vPath.LastIndexOf("/") + 1).ToString();

			return vPath;
		}

		protected void Signin_Click(object sender, System.EventArgs e)
		{
			// Re/Validate incase signin called programatically
			Page.Validate("userNameValidation");
			Page.Validate("passwordValidation");
			// IsValid now reflects both groups, so either failure stops the sign-in here.
			if (!Page.IsValid)
				return;

			// Do the normal signin process
			string username = this.userName.Text;
			string encodedPassword = this.password.Text;
			try 
			{						
				bool signedIn;
				// int.Parse throws on a non-numeric resolution and lands in the general catch
				// before sign-in.
				string resolution = (int.Parse(txtResolution.Text) > 600) ? "H" : "L" ;
				string userGMT = txtUserGMT.Text;

				signedIn = AuthenticationManager.Login(username, encodedPassword);
		
			
				if (signedIn)
				{
					AuthenticatedUser user = SelleZo.Sequence.Web.WorkflowEngineHttpModule.Engine.GetCurrentUser();
					IObsService obs = SelleZo.Sequence.Web.WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>();
					// The offset is parsed with the invariant culture, so it must use a dot as its
					// decimal separator.
					obs.UpdateUserGMT(user.UserId, double.Parse(userGMT, System.Globalization.CultureInfo.InvariantCulture));

					// An empty alias means Application_Start did not store the aliases, so a
					// notice is written instead of the script.
					if(Util.NVL(Application["Default.aspx"], "")== "") 
					{
						Response.Write("<div align=\"center\" style=\"font-size:14px; font-weight:bold\">Application data has been lost.<br>Please restart the application or contact your system administrator<br><br><br>The Sequence team.</div>"); 
						return;
					}
	
					string openInNewIE = "no";
					// A missing setting yields null, which falls to the default branch.
					if((Request.Browser.Browser=="IE")&&(Request.Browser.MajorVersion<7))
					{
						openInNewIE = WebConfigurationManager.AppSettings["OpenInNewWindow"];
					}

					// Both branches register under key "Scr1", and only one runs per request.
					switch(openInNewIE) 
					{
						case ("yes"):
                            this.ClientScript.RegisterStartupScript(typeof(Page), "Scr1", "<Script language=javascript> {iTop = window.top.screen.availHeight;	iLeft = window.top.screen.availWidth;newwindow=window.open ('" + Application["Default.aspx"] + "','_blank','menubar=yes,toolbar=0,personalbar=no,status=no,resizable=yes,top=0,left=0,height='+iTop+',width='+iLeft);newwindow.resizeTo(iLeft,iTop);newwindow.moveTo(0,0);window.opener=top;top.closeDialog(window); }</Script>");
							break;
						case ("no"):
						default:
                            this.ClientScript.RegisterStartupScript(typeof(Page), "Scr1", "<Script language=javascript> {iTop = window.top.screen.availHeight;	iLeft = window.top.screen.availWidth;window.location.href = '" + Application["Default.aspx"] + "'; window.resizeTo(iLeft,iTop); window.moveTo(0,0); }</Script>");
							break;
					}
				}
				else 
				{
					lblValidate.Text = AspGlobalResourceProvider.Instance.GetResourceString("LoginValidationError");
				}
			}
			catch (System.Threading.ThreadAbortException)
			{				
			}
			catch(Exception ex) 
			{
				// Logs under the name "ImageButton1_Click()", then ends the response.
				Util.LogError(ex, "Main.aspx", "ImageButton1_Click()");
				Response.End();
			}		
		}
	}
}
