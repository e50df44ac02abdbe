/*
 * Edits the resource simulation settings, default allocation and duration, of the activity
 * identified by the TActId request value. The first load fills the two text boxes from
 * SPGetResourceSimulation. The update button saves them through SPUpdateResourceSimulation and
 * responds with a startup script that closes the dialog on success or shows an alert on failure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using SelleZo.Sequence.Design.Web.UI.Administration;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Simulation
{
	public partial class SimulateResources : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label		lblDefaultAllocation;
		protected System.Web.UI.WebControls.TextBox		txtDefaultAllocation;
		protected System.Web.UI.WebControls.Label		lblDuration;
		protected System.Web.UI.WebControls.TextBox		txtDuration;
		protected System.Web.UI.WebControls.Button		btnUpdate;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Filling the boxes only on the first load keeps the user's edits from being
			// overwritten when the update postback arrives.
			if (!IsPostBack)
			{
				FillSimulationSettings();
			}

			// This is set on every request; the server Click runs only when the client handler
			// returns a value that lets the submit go ahead.
			btnUpdate.Attributes["onclick"] = "return btnUpdate_onclick()";
		}

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
		}

		protected void FillSimulationSettings()
		{
			SqlDataReader drSimulationSettings = null;
			
			try
			{
				SqlParameter paramTActId = new SqlParameter("@TActId", System.Data.SqlDbType.Int);
				paramTActId.Value = Request["TActId"];	
			
				drSimulationSettings = Util.GetDataReader("SPGetResourceSimulation", new SqlParameter[] { paramTActId });

				// Only the first row is used; with no row the text boxes keep whatever the markup
				// gives them.
				if (drSimulationSettings.Read())
				{
					txtDefaultAllocation.Text = Util.NVL(drSimulationSettings["fldDefaultAllocation"], string.Empty);
					txtDuration.Text = Util.NVL(drSimulationSettings["fldDuration"], string.Empty);
				}
			}
			catch(Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Simulation/SimulateResources.aspx", "FillSimulationSettings");
			}
			finally
			{
				if (drSimulationSettings != null)
				{
					drSimulationSettings.Close();
				}
			}
		}

		protected void btnUpdate_Click(object sender, System.EventArgs e)
		{
			StringBuilder sbClientScript = new StringBuilder();
		
			sbClientScript.Append("<script type=\"text/javascript\">\n<!--\n\t");
		
			try
			{
				SqlParameter paramTActId = new SqlParameter("@TActId", System.Data.SqlDbType.Int);
				SqlParameter paramDefaultAllocation = new SqlParameter("@DefaultAllocation", System.Data.SqlDbType.Int);
				SqlParameter paramDuration = new SqlParameter("@Duration", System.Data.SqlDbType.NVarChar, Util.NVARCHARMAX);

				paramTActId.Value = Request["TActId"];
				// The text goes into an Int parameter, so non-numeric input fails when the command
				// runs and ends in the alert branch below.
				paramDefaultAllocation.Value = txtDefaultAllocation.Text;
				paramDuration.Value = txtDuration.Text;

				Util.GetDataNonQuery("SPUpdateResourceSimulation", new SqlParameter[] { paramTActId, paramDefaultAllocation, paramDuration });
				
				sbClientScript.Append("top.closeDialog(window);\n");					
			}

			catch (Exception ex) 
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Simulation/SimulateResources.aspx", "btnUpdate_Click");

				sbClientScript.Append("alert(\"Failed to update resources simulation settings!\");\n");
			}

			sbClientScript.Append("//-->\n</script>\n");

			// The script is registered under the key "Update", so one closing or alert script is
			// emitted per postback.
			ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Update", sbClientScript.ToString());
		}
	}
}
