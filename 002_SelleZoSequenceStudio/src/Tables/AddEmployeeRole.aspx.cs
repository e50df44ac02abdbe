/*
 * Adds an employee role through the IObsService3 engine service, using plain text boxes and check
 * boxes rather than an editor control. The Add click checks the description, creates the role and
 * redirects. Any failure is logged and turned into a JavaScript alert that is registered as a
 * startup script. The empty-field messages are emitted as global script variables for the client.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio.Tables
{
	public class AddEmployeeRole : BasePages.TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.Label lblReq0;	
		protected System.Web.UI.WebControls.Label lblRoleDescription;
		protected System.Web.UI.WebControls.TextBox txtRoleDescription;
		protected System.Web.UI.WebControls.Label lblReq1;
		protected System.Web.UI.WebControls.Label lblRemarks;
		protected System.Web.UI.WebControls.TextBox txtRemarks;
		protected System.Web.UI.WebControls.Label lblIsDistinct;
		protected System.Web.UI.WebControls.CheckBox chkIsDistinct;
		protected System.Web.UI.WebControls.Label lblIsSystem;
		protected System.Web.UI.WebControls.CheckBox chkIsSystem;

		public new TableAddPage Master
		{
			get
			{
				return (TableAddPage)base.Master;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// This is attached on every request because handlers are not kept across postbacks.
			Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);
			this.RegisterControlOnClient(this.txtName);
			this.RegisterControlOnClient(this.txtRemarks);
			this.RegisterControlOnClient(this.txtRoleDescription);
            Master.CancelClientClick = "btnCancel2_onclick()";
		}

		private void Master_AddButtonClick(object sender, EventArgs e)
		{
			// The script block is opened before the try so that any alert written in the catch
			// lands inside it.
			var clientScript = new StringBuilder();	
			clientScript.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			
			try
			{
				// Only the description is checked on the server. A blank or whitespace-only value
				// throws, and the catch below turns that into an alert.
				if (txtRoleDescription.Text.Trim().Length == 0)
					throw new InvalidOperationException(Resources.RsExceptions.ReqFieldIsEmpty);

				var obsService = ((IServiceProviderEx)Engine).GetService<IObsService3>();
				obsService.CreateOrganizationRole(txtName.Text, txtRoleDescription.Text, txtRemarks.Text, chkIsDistinct.Checked);

				RedirectDataViewPage();
			}
			catch (System.Threading.ThreadAbortException) { }
			catch (Exception ex) 
			{
				Util.LogError(ex, "Tables/AddEmployeeRole.aspx", "Master_AddButtonClick");

				// A message containing "unique", in any case, is treated as a duplicate and gets
				// the already-exists alert. Otherwise, TblID values 65, 6 and 61 also get that
				// alert, and all other values get the save-failed alert. Example: a blank
				// description throws with the ReqFieldIsEmpty text. Unless that text contains
				// "unique", TblID 6 shows the already-exists alert and TblID 12 shows the
				// save-failed alert.
				if (ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
				{	
					clientScript.AppendFormat("alert(\"{0}\");\n", Resources.RsAlerts.RecordAlreadyExistsInTable);
				}
				else
				{
					var tblId = Request["TblID"];
					if (tblId == "65" || tblId == "6" || tblId == "61")
					{
						clientScript.AppendFormat("alert(\"{0}\");\n", Resources.RsAlerts.RecordAlreadyExistsInTable);
					}
					else
					{
						clientScript.AppendFormat("alert(\"{0}\");\n", Resources.RsAlerts.FailedSaveDataToTable);
					}
				}
			}
			// The block is closed and registered on every path that reaches this line, so it is
			// emitted even when it holds no alert.
			clientScript.Append("//-->\n</script>\n");
			Page.ClientScript.RegisterStartupScript(typeof(Page), "Error", clientScript.ToString());
		}

		protected override void SetLabels()
		{
			lblName.Text = Resources.RsFieldLabels.Name;
			// The role description box carries the Alias label and the remarks box carries the
			// Description label. This matches the AliasEmpty and DescriptionEmpty messages below.
			lblRoleDescription.Text = Resources.RsFieldLabels.Alias;
			lblRemarks.Text = Resources.RsFieldLabels.Description;
			lblIsDistinct.Text = Resources.RsFieldLabels.DistinctInGroup;
			lblIsSystem.Text = Resources.RsFieldLabels.System;
		}

		protected override void SetTitles()
		{
			this.lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.EmployeeTitles);
		}

		protected override void RegisterJavascriptVariables()
		{
			var script = new StringBuilder();
			script.Append("<script type=\"text/javascript\">\n<!--\n\t");
			// These become global variables in the page once the startup script runs.
			script.AppendFormat("var roleNameEmpty = \"{0}\";\n\t", Resources.RsAlerts.NameEmpty);
			script.AppendFormat("var roleDescriptionEmpty = \"{0}\";\n\t", Resources.RsAlerts.AliasEmpty);
			script.AppendFormat("var remarksEmpty = \"{0}\";\n\t", Resources.RsAlerts.DescriptionEmpty);

			script.Append("//-->\n</script>\n");
			Page.ClientScript.RegisterStartupScript(typeof(Page), "variables", script.ToString());
		}
    }
}
