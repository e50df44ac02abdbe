using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
	/// <summary>
	/// Summary description for getItems.
	/// </summary>
	public class getItems : AdministrationSecuredPage
	{
		

		/// <summary>
		/// Intentionally empty; the page does no server work.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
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
