/*
 * Handles the add-record form for an organization role. On each load it subscribes to the master
 * page's Add button and registers three text boxes for client-side use. When Add is clicked and
 * the validators pass, it checks the role description, creates the role through the OBS service
 * and redirects to the data view. Any failure is logged and turned into a JavaScript alert
 * registered as a startup script. SetLabels and SetTitles supply the localized captions and
 * validator messages.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;

using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Design.Web;
using System.Threading;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
	public class AddEmployeeRole : TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.RequiredFieldValidator NameRequiredFieldValidator;
		protected System.Web.UI.WebControls.RegularExpressionValidator NameSpecialCharacter;
		protected System.Web.UI.WebControls.Label lblRoleDescription;
		protected System.Web.UI.WebControls.TextBox txtRoleDescription;
		protected System.Web.UI.WebControls.RequiredFieldValidator RoleDescriptionRequiredFieldValidator;
		protected System.Web.UI.WebControls.Label lblRemarks;
		protected System.Web.UI.WebControls.TextBox txtRemarks;
		protected System.Web.UI.WebControls.Label lblIsDistinct;
		protected System.Web.UI.WebControls.CheckBox chkIsDistinct;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Event subscriptions are not kept between requests, so the handler is attached on
			// every load, postbacks included; without it an Add click would do nothing.
			this.Master.AddButtonClick += new EventHandler<EventArgs>(Master_AddButtonClick);

			this.RegisterControlOnClient(this.txtName);
			this.RegisterControlOnClient(this.txtRemarks);
			this.RegisterControlOnClient(this.txtRoleDescription);
		}

		void Master_AddButtonClick(object sender, EventArgs e)
		{
			// IsValid reflects the page validators; when any of them fails, nothing is saved and
			// no script is registered.
			if (IsValid)
			{
				StringBuilder sb = new StringBuilder();
				// The script wrapper is opened before the try so the closing part appended
				// afterwards always pairs with it; when no alert is appended, the registered block
				// holds no statement.
				sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
				try
				{
					// A description that is empty after trimming raises an exception, which the
					// general catch below turns into the failed-save alert.
					if (txtRoleDescription.Text.Trim().Length == 0)
						throw new InvalidOperationException(RsExceptions.ReqFieldIsEmpty);

					this.Engine.GetService<IObsService3>().CreateOrganizationRole(txtName.Text, txtRoleDescription.Text, txtRemarks.Text, chkIsDistinct.Checked);

					// Any ThreadAbortException raised here is swallowed by the empty catch below
					// rather than logged or alerted.
					this.RedirectDataViewPage();

				}
				catch (ThreadAbortException)
				{ }
				catch (Exception ex)
				{
					Util.LogError(ex, "Tables/AddEmployeeRole.aspx", "Master_AddButtonClick");
					// Error text containing "unique" in any letter case gets the record-exists
					// alert.
					if (ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
					{
						sb.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(RsAlerts.RecordAlreadyExistsInTable, false));
					}
					else if (Request["TblID"] != null && (Request["TblID"] == "65" || Request["TblID"] == "6" || Request["TblID"] == "61"))
					{
						// For requests whose TblID parameter is 65, 6 or 61, every other failure
						// also shows the record-exists alert.
						sb.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(RsAlerts.RecordAlreadyExistsInTable, false));
					}
					else
					{
						sb.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(RsAlerts.FailedSaveDataToTable, false));
					}					
				}
				sb.Append("//-->\n</script>\n");
				// The script is registered under the fixed key "Error" with type Page, so at most
				// one such block is emitted per response.
				this.ClientScript.RegisterStartupScript(typeof(Page), "Error", sb.ToString());
			}
		}

		protected override void SetLabels()
		{
			this.lblName.Text = RsFieldLabels.Name;
			// The role description box is captioned with the Alias label, and the remarks box with
			// the Description label.
			this.lblRoleDescription.Text = RsFieldLabels.Alias;
			this.lblRemarks.Text = RsFieldLabels.Description;
			this.lblIsDistinct.Text = RsFieldLabels.DistinctInGroup;
			this.NameRequiredFieldValidator.ErrorMessage = RsAlerts.NameEmpty;
			this.RoleDescriptionRequiredFieldValidator.ErrorMessage = RsAlerts.AliasEmpty;
			this.NameSpecialCharacter.ErrorMessage = RsAlerts.NameSpecialCharacter2;
		}

		protected override void SetTitles()
		{
			this.lblTableName.Text = String.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.EmployeeTitles);
		}

		/// <summary>
		/// Hides the base Master property behind a cast so AddButtonClick can be reached; the cast
		/// throws InvalidCastException if the page runs under a different master type.
		/// </summary>
		public new TableAddPage Master
		{
			get
			{
				return (TableAddPage)base.Master;
			}
		}
	}
}
