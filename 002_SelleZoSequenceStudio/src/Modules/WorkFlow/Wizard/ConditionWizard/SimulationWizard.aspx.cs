namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    using System;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Administration;

    ///		<summary>
    ///		Summary description for SimulationWizard.
    ///		</summary>
    public class SimulationWizard : SelleZo.Sequence.Design.Web.UI.Administration.AdministrationSecuredPage{
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit, so that event wiring is in place before
		/// the base initialisation continues.
		/// </summary>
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
