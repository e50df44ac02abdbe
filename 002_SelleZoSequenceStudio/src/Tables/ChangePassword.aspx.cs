/*
 * Lets an authorized user set a new password for an employee in a separate window. The employee id
 * comes from the request and is cached in view state. The Update click loads that user through
 * IObsService, sets the password and closes the window by script. GetAccessPermission decides
 * access from the table type, the caller's roles and the caller's place in the OBS hierarchy.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design;

namespace SelleZo.Sequence.Studio.Tables
{
	public class ChangePassword : EmployeeSecuredPage
	{
		protected HtmlGenericControl BodyTag;
		protected HtmlForm form1;
		protected System.Web.UI.WebControls.Label PasswordLabel;
		protected System.Web.UI.WebControls.TextBox PasswordTextBox;
		protected System.Web.UI.WebControls.Label ConfirmPasswordLabel;
		protected System.Web.UI.WebControls.TextBox ConfirmPasswordTextBox;
		protected System.Web.UI.WebControls.Button btnUpdate;
		protected HtmlInputSubmit btnCancel;

		public override string QueryPath
		{
			get
			{
				return "sys:Employees/Employees";
			}
		}

		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The text direction is set on the body on every request. Right-to-left also adds an
			// rtl class.
			if (CurrentUser.CurrentUserInfo.Ltr)
			{
				BodyTag.Attributes["dir"] = "ltr";
			}
			else
			{
				BodyTag.Attributes["dir"] = "rtl";
				BodyTag.Attributes["class"] = "rtl";
			}

			if (!Page.IsPostBack)
			{
				PasswordLabel.Text = Resources.RsFieldLabels.Password;
				ConfirmPasswordLabel.Text = Resources.RsFieldLabels.ConfirmPassword;
				btnUpdate.Text = Resources.RsButtons.Update;
				btnCancel.Value = Resources.RsButtons.Cancel;
				AddJSVariables();
			}
		}

		private int EmployeeId
		{
			get
			{
				int employeeId = 0;

				// The id is read from the request once, from Id or else EmpId, and kept in view
				// state for later postbacks. Example: with no Id and EmpId=42, 42 is stored and
				// returned. If both are missing or not numeric, int.Parse throws.
				if (this.ViewState["EmpId"] == null)
				{
					string empId = Request["Id"];
					if (string.IsNullOrEmpty(empId))
						empId = Request["EmpId"];

					this.ViewState["EmpId"] = employeeId = int.Parse(empId);
				}
				else
				{
					employeeId = int.Parse(this.ViewState["EmpId"].ToString());
				}

				return employeeId;
			}
		}

		protected void AddJSVariables()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("var bothFieldsEmpty = '{0}';\n\t", Resources.RsAlerts.BothFieldsEmpty);
			sb.AppendFormat("var passwordsDoNotMatch = '{0}';\n", Resources.RsAlerts.PasswordsDoNotMatch);
			sb.Append("//-->\n</script>\n");
			// The script is written straight into the response during PreRender rather than
			// registered with ClientScript.
			Response.Write(sb.ToString());
		}

		protected void btnUpdate_Click(object sender, EventArgs e)
		{
			User obsUser = null;

			try
			{
				int userId = EmployeeId;
				var obsService = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>();

				obsUser = obsService.GetUserByUserId(userId);
				// The window closes only after SetPassword returns. If anything above throws, the
				// error is logged and the window stays open with no message.
				obsUser.SetPassword(PasswordTextBox.Text);

				ClientScript.RegisterStartupScript(typeof(Page), "SaveEmployeePassword", "window.close();",true);
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "ChangePassword", "btnUpdate_Click");
			}
		}

		protected override TablePermissionAccess GetAccessPermission()
		{
			var access = TablePermissionAccess.None;

			var editedUserId = EmployeeId;

			// Only system or user tables can grant access; any other table returns None.
			// EmployeeId is read before that check, so a request without a usable id throws here
			// even for other tables.
			if (IsSystemTable || IsUserTable)
			{
				// Administrators get Write on both kinds of table, and developers get Write only
				// on user tables. Next, a group manager of the edited user in the OBS hierarchy
				// gets Write. Everyone else falls back to the stored table permission.
				if (CurrentUser.IsAdministrator || (IsUserTable && CurrentUser.IsDeveloper))
				{
					access = TablePermissionAccess.Write;
				}
				else if (ObsInternalService.IsGroupManagerOfUserInObsHierarchy(CurrentUser.UserId, editedUserId))
				{
					access = TablePermissionAccess.Write;
				}
				else
				{
					access = AuthorizationService.GetTablePermission(CurrentUser.UserId, TableId);
				}
			}

			return access;
		}
	}
}
