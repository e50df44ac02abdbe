/*
 * Builds the shell page of the form editor. Page_Load takes the designer's form, creating one when
 * none exists. It writes the URLs of the toolbar, actions, details and work area frames into
 * global JavaScript variables that client script uses to load those frames. It then sets the page
 * heading from the form.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	/// <summary>
	/// Summary description for MainEditForm.
	/// </summary>
	public class MainEditForm : FormPage
	{
	    protected System.Web.UI.HtmlControls.HtmlGenericControl titleForm;
		protected System.Web.UI.WebControls.Literal ScriptsLiteral;
		protected Rad.Web.UI.RadWindowManager ModalWindowManager;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			Form form = this.FormDesigner.Form;
			if (form == null)
			{
				// Creating the form here ensures the heading logic further down always has a form
				// to read.
				form = this.FormDesigner.CreateForm();
			}
			string workAreaUrl= this.FormDesigner.GetWorkAreaUrl();
			string actionUrl= this.FormDesigner.GetActionsUrl();
			string detailsUrl= this.FormDesigner.GetDetailsUrl();
			string toolbarUrl= this.FormDesigner.GetToolbarUrl();
			StringBuilder sb = new StringBuilder();
			// Client script reads these exact variable names; each URL is placed inside single
			// quotes exactly as the designer returned it.
			sb.Append("<script type=\"text/javascript\">");
			sb.Append("var frmTollbarSrc ='"+ toolbarUrl + "';");
			sb.Append("var  flowActionSrc='"+actionUrl+"';");
			sb.Append("var flowBottomSrc='"+detailsUrl+"';");
			sb.Append("var frameSrc ='"+workAreaUrl+"';");
			sb.Append("</script>");

			ScriptsLiteral.Text = sb.ToString();

			// Standalone forms get the fixed heading "Form Editor", while every other form shows
			// its own Title.
			if (form is SelleZo.Sequence.Forms.StandaloneForm)
			{
				titleForm.InnerHtml = "Form Editor";
			}
			else
			{
				titleForm.InnerHtml = form.Title;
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
	}
}
