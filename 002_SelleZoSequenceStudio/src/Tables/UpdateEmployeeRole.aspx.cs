/*
 * Edits an employee role held by the organization service. LoadData fills the boxes and check
 * boxes from the role whose numeric Id is in the request, and it locks the name of system roles.
 * The master's update click runs DoUpdate, which checks the alias, builds an OrganizationRole from
 * the form, saves it and redirects. Errors are logged and turned into a JavaScript alert
 * registered as a startup script, with a specific text when the exception's HelpLink carries a
 * known marker followed by a role name.
 */
using System;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateEmployeeRole : TableUpdateBasePage
    {
        protected Label lblTableName;
        protected Label lblName;
        protected TextBox txtName;
        protected Label lblReq0;
        protected Label lblRoleDescription;
        protected TextBox txtRoleDescription;
        protected Label lblReq1;
        protected Label lblRemarks;
        protected TextBox txtRemarks;
        protected Label lblIsDistinct;
        protected CheckBox chkIsDistinct;
        protected Label lblIsSystem;
        protected CheckBox chkIsSystem;

        public new TableUpdatePage Master { get { return (TableUpdatePage)base.Master; } }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hooked on every request because a handler attached to the master does not outlive
            // the current page instance.
            Master.UpdateButtonClick += Master_UpdateButtonClick;
            this.RegisterControlOnClient(txtName);
            this.RegisterControlOnClient(txtRoleDescription);
            this.RegisterControlOnClient(txtRemarks);

            Master.CancelClientClick = "btnCancel_onclick()";
        }

        #region Events
        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            DoUpdate("Update", "Master_UpdateButtonClick");

        }

        /// <summary>
        /// action chooses between update and, for any other value, delete; methodName only goes to
        /// the error log. The script wrapper is opened before the try, so success and failure both
        /// close and register the same block.
        /// </summary>
        private void DoUpdate(string action, string methodName)
        {
            var msg = new StringBuilder();
            msg.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            try
            {
                // Only the alias is required here, and whitespace-only text counts as empty. The
                // exception thrown has no HelpLink, so the catch shows FailedSaveDataToTable.
                if (txtRoleDescription.Text.Trim().Length == 0)
                {
                    throw new InvalidOperationException(RsExceptions.ReqFieldIsEmpty);
                }

                // A missing or non-numeric id throws here and ends in the same generic failure
                // alert.
                int roleId = int.Parse(Request["id"]);

                if (action == "Update")
                {
                    var organizationRole = new OrganizationRole(roleId, txtName.Text, txtRoleDescription.Text, txtRemarks.Text, chkIsDistinct.Checked);
                    this.ObsService.UpdateOrganizationRole(organizationRole);
                }
                else
                {
                    // Delete goes through IObsService3 from the engine and works by role name, so
                    // the role is first looked up by id to get that name.
                    var runtimeOBSvc = ((IServiceProviderEx)this.Engine).GetService<IObsService3>();

                    var obsRole = this.ObsService.GetOrganizationRoleById(roleId);

                    runtimeOBSvc.DeleteOrganizationRole(obsRole.RoleName);
                }

                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/UpdateEmployeeRole.aspx", methodName);

                // HelpLink carries a marker and a role name. The text from the marker to the end
                // is split on -|- and the second piece is the name. For example,
                // "…ExSystemRoleNameUpdate-|-Manager" gives the pieces [ExSystemRoleNameUpdate,
                // Manager], and "Manager" is JavaScript-encoded into the alert. The markers are
                // tested in this order, and the first match wins.
                if (!String.IsNullOrEmpty(ex.HelpLink) && ex.HelpLink.Contains("ExSystemRoleNameUpdate"))
                {
                    var expoint = ex.HelpLink.IndexOf("ExSystemRoleNameUpdate");
                    var subs = ex.HelpLink.Substring(expoint, ex.HelpLink.Length - expoint);
                    var rName = subs.Split(new[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    msg.AppendFormat("alert(\"{0}\");\n", string.Format(RsAlerts.ExSystemRoleNameUpdate, HttpUtility.JavaScriptStringEncode(rName[1])));
                }
                else if (!String.IsNullOrEmpty(ex.HelpLink) && ex.HelpLink.Contains("ExOrganizationRoleCannotSetDistinst"))
                {
                    var expoint = ex.HelpLink.IndexOf("ExOrganizationRoleCannotSetDistinst");
                    var subs = ex.HelpLink.Substring(expoint, ex.HelpLink.Length - expoint);
                    var rName = subs.Split(new[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    msg.AppendFormat("alert(\"{0}\");\n", string.Format(RsAlerts.ExOrganizationRoleCannotSetDistinst, HttpUtility.JavaScriptStringEncode(rName[1])));
                }
                else if (!String.IsNullOrEmpty(ex.HelpLink) && ex.HelpLink.Contains("ExSystemRoleDelete"))
                {
                    var expoint = ex.HelpLink.IndexOf("ExSystemRoleDelete");
                    var subs = ex.HelpLink.Substring(expoint, ex.HelpLink.Length - expoint);
                    var rName = subs.Split(new[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    msg.AppendFormat("alert(\"{0}\");\n", string.Format(RsAlerts.ExSystemRoleDelete, HttpUtility.JavaScriptStringEncode(rName[1])));
                }
                else
                {
                    msg.AppendFormat("alert(\"{0}\");\n", RsAlerts.FailedSaveDataToTable);
                }
            }

            msg.Append("//-->\n</script>\n");
            // After a success the block holds only its wrapper. With the fixed key Error, a second
            // registration of the same type and key in one request would be ignored.
            this.ClientScript.RegisterStartupScript(typeof(Page), "Error", msg.ToString());
        }
        #endregion

        protected override void SetLabels()
        {
            lblName.Text = RsFieldLabels.Name;
            lblRoleDescription.Text = RsFieldLabels.Alias;
            lblRemarks.Text = RsFieldLabels.Description;
            lblIsDistinct.Text = RsFieldLabels.DistinctInGroup;
            lblIsSystem.Text = RsFieldLabels.System;
        }

        protected override void SetTitles()
        {
            // labales
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.EmployeeTitles);
        }

        protected override void LoadData()
        {
            int roleId = int.Parse(Request["Id"]);

            var role = this.ObsService.GetOrganizationRoleById(roleId);
            this.txtName.Text = role.RoleName;
            this.txtRoleDescription.Text = role.RoleTitle;
            this.txtRemarks.Text = role.RoleDesctiption;
            this.chkIsDistinct.Checked = role.IsDistinctInGroup;
            this.chkIsSystem.Checked = role.IsSystem;
            // A system role's name stays read-only, with both box and label disabled, while alias,
            // remarks and the distinct flag remain editable.
            txtName.Enabled = !role.IsSystem;
            lblName.Enabled = !role.IsSystem;
        }

        protected override void RegisterJavascriptVariables()
        {
            var msg = new StringBuilder();
            msg.Append("<script type=\"text/javascript\">\n<!--\n\t");
            msg.AppendFormat("var roleNameEmpty = \"{0}\";\n\t", RsAlerts.NameEmpty);
            msg.AppendFormat("var roleDescriptionEmpty = \"{0}\";\n\t", RsAlerts.AliasEmpty);
            msg.AppendFormat("var remarksEmpty = \"{0}\";\n\t", RsAlerts.DescriptionEmpty);
            msg.AppendFormat("var queryPath = \"{0}\";\n", this.QueryPath);
            msg.Append("//-->\n</script>\n");

            // Registered under the key "variables", apart from the "Error" block, so both can
            // appear in one response; QueryPath is passed through to client script.
            this.ClientScript.RegisterStartupScript(typeof(Page), "variables", msg.ToString());

        }
    }
}
