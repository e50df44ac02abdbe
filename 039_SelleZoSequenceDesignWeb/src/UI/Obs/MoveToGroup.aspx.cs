/*
 * Moves one employee, given by EmpId, from the group given by GroupId to another group picked in
 * an organization tree, with a role in the new group and a manager flag. OnPreInit parses both
 * query values into fields and loads the current group before the base page runs. Page_Load looks
 * up the employee's display name, fills the texts and hidden ids on the first request, and
 * declares client variables. OkButton_Click calls MoveUser and, on success, redirects back to the
 * employee list or, on failure, shows an alert. A nested DataContextManager backs the page's data
 * manager for the sys:Employees model and makes every query load its associated entities.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using ResFieldLabel = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsFieldLabels;
using ResButtons = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsButtons;
using ResAlerts = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.UI;
using Design = SelleZo.Sequence.Design.Web.UI.Tables;
using System.Security.Principal;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class MoveToGroupForm : ObsGroupSecuredPage
    {
        #region private members

        /// <summary>
        /// employeeId and groupId are filled in OnPreInit from the query string and read by every
        /// later handler.
        /// </summary>
        private int employeeId;
        private int groupId;
        private string employeeName = string.Empty;
        private EntityNamespace EntityNamespace = "sys:Employees";

        #endregion

        protected SelleZo.Sequence.Web.UI.DataManagerControl dmDataManager;
        protected OrganizationTree organizationTree;
        protected System.Web.UI.WebControls.TextBox OrganizationNameTextBox;
        protected System.Web.UI.WebControls.Label EmployeeRolesLabel;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox EmployeeRolesComboBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsEmployeeRoles;
        protected System.Web.UI.WebControls.CheckBox GroupManagerCheckBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button OkButton;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button btnCancel;
        protected System.Web.UI.WebControls.HiddenField SelectedOrganizationIdHiddenField;
        protected System.Web.UI.WebControls.HiddenField EmployeeIdHiddenField;
        protected System.Web.UI.WebControls.HiddenField OldOrganizationIdHiddenField;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A lookup failure is only logged and not rethrown, so the page still loads with
            // employeeName left empty.
            this.GetOrgAndGroup();

            if (!this.IsPostBack)
            {
                this.FillPageTexts();
            }

            // The prompt variable is declared on every request, postbacks included; the groupId
            // variable below is emitted only when the query string has a GroupId.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "declare", "var choose=\"" + AntiXss.JavaScriptEncode(ResAlerts.SelectAGroup, false) + "\";\n", true);
            if (Request.QueryString["GroupId"] != null)
            {
                ScriptManager.RegisterStartupScript(this, typeof(Page), "declare1", "var groupId = " + AntiXss.JavaScriptEncode(Request.QueryString["GroupId"], false) + ";\n", true);
            }
        }

        private void GetOrgAndGroup()
        {
            try
            {
                employeeName = ObsService.GetUserByUserId(employeeId).DisplayName;
            }
            catch (Exception ex)
            {
                Tables.Util.LogError(ex, "Tables/MoveToGroup.aspx", "Page_Load");
            }
        }

        private void FillPageTexts()
        {
            this.EmployeeRolesLabel.Text = RsFieldLabels.RoleInGroup;
            this.GroupManagerCheckBox.Text = RsFieldLabels.GroupManager;
            this.OkButton.Text = RsButtons.OK;
            this.btnCancel.Value = RsButtons.Cancel;

            // The employee id and the original group id are copied into hidden fields only on the
            // first request.
            this.EmployeeIdHiddenField.Value = employeeId.ToString();
            this.OldOrganizationIdHiddenField.Value = groupId.ToString();
        }


        /// <summary>
        /// Builds the data context from the model named by the EntityNamespace field, wrapped in
        /// TableDataContextManager so associations are loaded eagerly.
        /// </summary>
        protected void dmDataManager_DataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            var model = this.GetService<IEntityDataModelService>().GetDataModel(this.EntityNamespace);
            e.DataContextManager = new TableDataContextManager(model, this);
        }
        /// <summary>
        /// The form ID is assigned before base.OnInit runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            this.ID = "MoveToGroupForm";
        }

        #region Events

        protected void OkButton_Click(object sender, EventArgs e)
        {
            int newGroupId = GetGroupId(this.SelectedOrganizationIdHiddenField.Value);

            // Convert.ToInt32 returns 0 for a null value but throws FormatException for an empty
            // string, so the combo must have a selection when OK is clicked.
            int employeeRoleId = Convert.ToInt32(this.EmployeeRolesComboBox.SelectedValue);
            bool groupManager = this.GroupManagerCheckBox.Checked;

            // A false result is reported as the employee already being in the target group.
            // Clearing the hidden field forces a new pick before the next try.
            if (!this.ObsService.MoveUser(employeeId, groupId, newGroupId, employeeRoleId, groupManager))
            {
                this.SelectedOrganizationIdHiddenField.Value = string.Empty;
                ScriptManager.RegisterStartupScript(this, typeof(Page), "alert", "alert(\"" + AntiXss.JavaScriptEncode(ResAlerts.EmployeeExistsInGroup, false) + "\");", true);
            }
            else
            {
                // Passing false to Redirect lets the rest of the page lifecycle finish instead of
                // ending the response at once. The target keeps the original, URL-encoded GroupId.
                Response.Redirect("EmployeesInGroup.aspx?GroupId=" + AntiXss.UrlEncode(Request.QueryString["GroupId"]), false);
            }
        }

        #endregion

        /// <summary>
        /// Preselects the first role after every bind.
        /// </summary>
        protected void EmployeeRolesComboBox_DataBound(object sender, EventArgs e)
        {
            this.EmployeeRolesComboBox.SelectedIndex = 0;
        }

        protected override void OnPreInit(EventArgs e)
        {
            // Missing or non-numeric EmpId and GroupId values both come out as 0.
            this.employeeId = 0;
            int.TryParse(Request.QueryString["EmpId"], out employeeId);

            this.groupId = 0;
            int.TryParse(Request.QueryString["GroupId"], out groupId);

            this.group = this.ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var master = (ObsMaster)this.Master;

            master.PageTitle = RsText.MovingEmployee;
        }

        protected override string GetPermissionViolationMessage()
        {
            var fmt = "You don't have sufficient permissions to move users from the '{0}' department.";
            return string.Format(fmt, this.group.DisplayName);
        }

        #region private types

        /// <summary>
        /// Data context manager used only by this page.
        /// </summary>
        private class TableDataContextManager : DataContextManager
        {
            #region private operations

            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
            {
            }

            /// <summary>
            /// For every query in the model's default container, each association of the query's
            /// element type is added to the provider's load options. Related entities are then
            /// fetched along with each query instead of on demand.
            /// </summary>
            protected override SelleZo.Sequence.Linq.IEntityProvider CreateQueryProvider(SelleZo.Sequence.Data.Modeling.EntityModel model)
            {
                var provider = base.CreateQueryProvider(model);
                var loadOptions = provider.LoadOptions;
                foreach (EntityQuery query in model.DefaultContainer.Queries)
                {
                    foreach (EntityAssociation association in query.ElementType.Associations)
                    {
                        loadOptions.Include(association);
                    }
                }
                return provider;
            }

            #endregion
        }

        #endregion
    }
}
