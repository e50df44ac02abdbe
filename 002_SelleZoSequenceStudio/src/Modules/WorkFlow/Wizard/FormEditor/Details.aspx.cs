using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	/// <summary>
	/// Summary description for Details.
	/// </summary>
	public class Details : AdministrationSecuredPage
	{

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Buffering holds the response until the page finishes rendering; nothing else is done
			// here.
			Response.Buffer = true;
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
	}
}
