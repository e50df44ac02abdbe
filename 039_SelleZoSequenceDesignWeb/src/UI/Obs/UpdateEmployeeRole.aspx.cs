/*
 * Edits one organization role chosen by the id query value. LoadData fills the fields through
 * IObsService and locks the name of system roles. When the master page's update button is clicked
 * and the page validates, DoUpdate saves the role and redirects to the data view. Failures are
 * logged and turned into a JavaScript alert chosen by marker text in the exception's HelpLink.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using System.ComponentModel;
using System.Text;
using System.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.GlobalDefinitions;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Mapping;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    /// <summary>
    /// Edit table of <see cref="OrganizationRole"/>.
    /// </summary>
    public partial class UpdateEmployeeRole : TableUpdateBasePage
    {
        /// <summary>
        /// Handles the Load event of the page.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Event subscriptions are not kept across requests, so the master's click event has to
            // be re-subscribed on every load to reach this page.
            this.Master.UpdateButtonClick += new EventHandler<EventArgs>(Master_UpdateButtonClick);
            this.RegisterControlOnClient(txtName);
            this.RegisterControlOnClient(txtRoleDescription);
            this.RegisterControlOnClient(txtRemarks);
        }

        /// <summary>
        /// Runs the update only when all validators on the page pass.
        /// </summary>
        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            if (this.IsValid)
            {
                this.DoUpdate("Update", "Master_UpdateButtonClick");
            }
        }

        /// <summary>
        /// Do the update.
        /// </summary>
        /// <param name="action">
        /// The action to perform: an update or a delete.
        /// </param>
        /// <param name="methodName">
        /// The name of the calling method, used when logging errors.
        /// </param>
        private void DoUpdate(string action, string methodName)
        {
            // Body of a script block that is registered whether or not an error occurred; on
            // success it holds no alert.
            StringBuilder outStr = new StringBuilder();
            outStr.Append(@"
<script type=""text/javascript"">
<!--
	");
            try
            {
                // A blank description throws into the catch below. A newly thrown exception has no
                // HelpLink, so this case ends in the generic save-failed alert.
                if (this.txtRoleDescription.Text.Trim().Length == 0)
                {
                    throw new InvalidOperationException(RsExceptions.ReqFieldIsEmpty);
                }

                // A missing or non-numeric id throws here and is reported the same way.
                int roleId = int.Parse(Request["id"]);
                if (action == "Update")
                {
                    // Builds the role from the form fields, keeping the id from the query string.
                    var role = new OrganizationRole(roleId, this.txtName.Text, this.txtRoleDescription.Text, this.txtRemarks.Text, chkIsDistinct.Checked);

                    this.ObsService.UpdateOrganizationRole(role);
                }
                else
                {
                    // Any other action looks the role up by id and deletes it by name through
                    // IObsService3.
                    var obsService = this.Engine.GetService<IObsService3>();

                    var role = this.ObsService.GetOrganizationRoleById(roleId);

                    obsService.DeleteOrganizationRole(role.RoleName);
                }

                // A ThreadAbortException raised during the redirect is caught by the first
                // handler, so it is neither logged nor alerted.
                this.RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception exp)
            {
                Util.LogError(exp, "Tables/UpdateEmployeeRole.aspx", methodName);
                // From the first marker found in HelpLink, the rest of the text is split on -|-
                // with empty pieces dropped, and the second piece fills the alert text. For
                // example, a HelpLink ending in ExSystemRoleNameUpdate-|-Sales gives msg[1] =
                // Sales.
                if (!string.IsNullOrEmpty(exp.HelpLink) && exp.HelpLink.Contains("ExSystemRoleNameUpdate"))
                {
                    int startIndex = exp.HelpLink.IndexOf("ExSystemRoleNameUpdate");
                    string[] msg = exp.HelpLink.Substring(startIndex, exp.HelpLink.Length - startIndex).Split(new string[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    outStr.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(string.Format(Resources.RsAlerts.ExSystemRoleNameUpdate, msg[1])));
                }
                else if (!string.IsNullOrEmpty(exp.HelpLink) && exp.HelpLink.Contains("ExOrganizationRoleCannotSetDistinst"))
                {
                    // This case shows the generic save-failed alert.
                    int startIndex = exp.HelpLink.IndexOf("ExOrganizationRoleCannotSetDistinst");
                    string[] msg = exp.HelpLink.Substring(startIndex, exp.HelpLink.Length - startIndex).Split(new string[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    outStr.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(Resources.RsAlerts.FailedSaveDataToTable));
                }
                else if (!string.IsNullOrEmpty(exp.HelpLink) && exp.HelpLink.Contains("ExSystemRoleDelete"))
                {
                    // Uses the same parsing when a system role can't be deleted.
                    int startIndex = exp.HelpLink.IndexOf("ExSystemRoleDelete");
                    string[] msg = exp.HelpLink.Substring(startIndex, exp.HelpLink.Length - startIndex).Split(new string[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    outStr.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(string.Format(Resources.RsAlerts.ExSystemRoleDelete, msg[1])));
                }
                else
                {
                    // Any other failure shows the generic save-failed alert.
                    outStr.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(Resources.RsAlerts.FailedSaveDataToTable));
                }
            }

            outStr.Append(@"//-->
</script>
");
            this.ClientScript.RegisterStartupScript(typeof(Page), "Error", outStr.ToString());
        }

        /// <summary>
        /// Sets the labels text.
        /// </summary>
        protected override void SetLabels()
        {
            this.lblName.Text = RsFieldLabels.Name;
            this.lblRoleDescription.Text = RsFieldLabels.Alias;
            this.lblRemarks.Text = RsFieldLabels.Description;
            this.lblIsDistinct.Text = RsFieldLabels.DistinctInGroup;
            this.NameRequiredFieldValidator.ErrorMessage = RsAlerts.NameEmpty;
            this.RoleDescriptionRequiredFieldValidator.ErrorMessage = RsAlerts.AliasEmpty;
            this.NameSpecialCharacter.ErrorMessage = RsAlerts.NameSpecialCharacter2;
        }

        /// <summary>
        /// Sets the titles text.
        /// </summary>
        protected override void SetTitles()
        {
            this.lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.EmployeeTitles);
        }

        /// <summary>
        /// Load data from DB.
        /// </summary>
        protected override void LoadData()
        {
            // Reads the Id query value. RoleTitle goes into the description box and
            // RoleDesctiption into the remarks box.
            int roleId = int.Parse(Request["Id"]);

            OrganizationRole role = this.ObsService.GetOrganizationRoleById(roleId);

            this.txtName.Text = role.RoleName;
            this.txtRoleDescription.Text = role.RoleTitle;
            this.txtRemarks.Text = role.RoleDesctiption;
            this.chkIsDistinct.Checked = role.IsDistinctInGroup;
            // For a system role, both the name box and its label are disabled.
            this.txtName.Enabled = !role.IsSystem;
            this.lblName.Enabled = !role.IsSystem;
        }

        /// <summary>
        /// Gets table update page
        /// </summary>
        /// <value>The master.</value>
        public new TableUpdatePage Master
        {
            // Exposes the master as TableUpdatePage so UpdateButtonClick can be reached; the cast
            // throws if the page uses another master.
            get { return (TableUpdatePage)base.Master; }
        }
    }
}
