#if !NETSTANDARD2_0
extern alias ForWorkflowConsole;
extern alias ForForms;
#endif
#region Imports

#if !NETSTANDARD2_0
using ForWorkflowConsole::SelleZo.Rad.Web.UI;
using ForForms::SelleZo.Sequence.Forms.Web.UI.Controls;
using Label = ForForms::SelleZo.Sequence.Forms.Web.UI.Controls.Label;
using Button = ForForms::SelleZo.Sequence.Forms.Web.UI.Controls.Button;
using CheckBox = ForForms::SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox;
using TextBox = ForForms::SelleZo.Sequence.Forms.Web.UI.Controls.TextBox;
using GridTemplateColumn = ForForms::SelleZo.Sequence.Forms.Web.UI.Controls.GridTemplateColumn;
#endif
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using SelleZo.Extensions;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Views;
using SelleZo.Sequence.Obs.Views.Groups;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Extensions;
using SelleZo.Sequence.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Design.Utils;
#endregion


namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Design.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public class RolesInGroup : ObsGroupSecuredPage
    {
        private const string GroupManagerColumnName = "Group Manager";

        protected System.Web.UI.WebControls.Label explanationLabel;
        protected UpdatePanel UpdatePanel1;
        protected DataSource EmployeesNotInGroupDataSource;
        protected Panel searchPanel;
        protected TextBox searchTextBox;
        protected Panel searchButtonPanel;
        protected System.Web.UI.HtmlControls.HtmlInputButton searchButton;
        protected Grid RolesInGroupGrid;
        protected LinkButton addEmployeeLink;
        protected Button closeButton;

        private int GroupId
        {
            get
            {
                if (ViewState["GroupId"] == null)
                    ViewState["GroupId"] = GetGroupId(Request.QueryString["GroupId"]);

                return ViewState.Get<int>("GroupId");
            }
        }

        private string EmployeeNameFilter
        {
            get
            {
                if (ViewState["EmployeeNameFilter"] == null)
                    ViewState["EmployeeNameFilter"] = Request.QueryString["Search"];

                return ViewState.Get<string>("EmployeeNameFilter");
            }
        }

        private SelleZo.Sequence.Obs.Group Group
        {
            get
            {
                return ObsService.GetGroupById(GroupId);
            }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            CreateColumns();
        }

        protected override void OnPreInit(EventArgs e)
        {
            int groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            RolesInGroupGrid.InsertCommand += OnRolesInGroupGridInsertCommand;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            bool ltr = CurrentUser.CurrentUserInfo.Ltr;

            searchPanel.CssClass += String.Format(" search-panel-{0}", ltr ? "Ltr" : "Rtl");
            searchButtonPanel.CssClass += ltr ? " textAlignLtr" : " textAlignRtl";

            if (!Page.IsPostBack)
            {
                searchButton.Attributes["class"] += String.Format(" background{0}", ltr ? "Ltr" : "Rtl");
                searchTextBox.ButtonsPosition = ltr ? InputButtonsPosition.Right : InputButtonsPosition.Left;
                searchTextBox.Text = EmployeeNameFilter;
                searchTextBox.EmptyMessage = Resources.RsText.SearchEmployeeByName;

                string dir = ltr ? "ltr" : "rtl";
                RolesInGroupGrid.MasterTableView.Attributes.Add("dir", dir);
                ((ObsMaster)(this.Master)).PageTitle = Resources.RsFieldLabels.RolesInGroup + " " + Group.DisplayName;

                explanationLabel.Text = Resources.RsText.RolesInGroupExplanation;
                closeButton.Text = Resources.RsText.Close;

                addEmployeeLink.Text = "+ " + Resources.RsText.AddEmployee;
                closeButton.NavigateUrl = String.Format("../OrganizationTree/EmployeesInGroup.aspx?GroupId={0}", GroupId);
                RegisterJSVariables();
            }

            try
            {
                IEmployeesRolesInGroupViewService svc = GetService<IEmployeesRolesInGroupViewService>();
                GroupViewSettings settings = svc.CreateViewSettings() as GroupViewSettings;

                settings.PageSize = RolesInGroupGrid.PageSize;
                settings.PageNum = RolesInGroupGrid.CurrentPageIndex + 1;
                settings.GroupId = GroupId;
                settings.EmployeeNameFilter = AntiXss.UrlEncode(EmployeeNameFilter);

                using (ObjectDataReader reader = svc.GetView(settings))
                {
                    List<ObjectDataRecord> records = new List<ObjectDataRecord>();
                    foreach (ObjectDataRecord item in reader)
                        records.Add(item);

                    RolesInGroupGrid.VirtualItemCount = settings.TotalRows;
                    RolesInGroupGrid.DataSource = records;
                    RolesInGroupGrid.DataBind();
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("LoadEmployeesGrid", ex.Message, ex);
            }
        }

        protected override string GetPermissionViolationMessage()
        {
            return String.Format(
                "You don't have sufficient permissions to change roles in the '{0}' department.", group.DisplayName);
        }

        protected void RolesInGroupGridItemDataBound(object sender, GridItemEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;
            GridHeaderItem headerItem = e.Item as GridHeaderItem;
            GridEditFormInsertItem insertItem = e.Item as GridEditFormInsertItem;

            if (dataItem != null)
            {
                var dataRecord = dataItem.DataItem as ObjectDataRecord;
                var nameColumn = dataItem["EmployeeNameColumn"];
                nameColumn.ToolTip = dataRecord.GetValue<string>("Email");
                nameColumn.FindControl<Label>("EmployeeName").Text = AntiXss.HtmlEncode(dataRecord.GetValue<string>("EmployeeName"));
                var removeButton = dataItem["RemoveColumn"].FindControl<Button>("RemoveEmployee");
                removeButton.CommandArgument = dataRecord.GetValue<int>("fldEmployeeId").ToString();
                removeButton.ToolTip = Resources.RsAlerts.RemoveEmployeeFromGroup;
                return;
            }
            if (headerItem != null)
            {
                ((LiteralControl)headerItem["EmployeeNameColumn"].Controls[0]).Text = Resources.RsText.Name;
                ((LiteralControl)headerItem["RemoveColumn"].Controls[0]).Text = Resources.RsText.Remove;
                return;
            }
            if (insertItem != null)
            {
                ComboBox cmb = insertItem.FindControl<ComboBox>("cmbEmployees");
                cmb.EmptyMessage = Resources.RsText.SelectEmployee;
                this.RegisterControlOnClient(cmb);
                insertItem.FindControl<CustomValidator>("cmbEmployeesCustomValidator").ErrorMessage = Resources.RsAlerts.MustSelectEmployee;
            }
        }

        protected void OnRolesInGroupGridInsertCommand(object sender, GridCommandEventArgs e)
        {
            int _employeeId;
            ComboBox cmbEmployees = e.Item.FindControl<ComboBox>("cmbEmployees");


            if (int.TryParse(cmbEmployees.SelectedValue, out _employeeId))
            {
                ObsService.AddUserToGroup(_employeeId, this.GroupId, 0, false, false);
            }
            RolesInGroupGrid.CurrentPageIndex = 0;
        }

        protected void OnRemoveButtonClick(object sender, EventArgs e)
        {
            var button = sender as Button;

            int userId;
            if (int.TryParse(button.CommandArgument.ToString(), out userId) &&
                userId != 0)
            {
                ObsService.RemoveUserFromGroup(userId, GroupId);
            }
        }

        protected void EmployessDataSourceContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            e.DataContext = DataContextManager.CreateDataContext(
                (EntityNamespace)"sys:Employees", this);
        }

        protected void EmployessDataSourceSelecting(object sender, EntityDataSourceSelectEventArgs e)
        {
            e.WhereParameters["GroupId"] = GroupId;
        }

        private void RegisterJSVariables()
        {
            this.RegisterControlOnClient(RolesInGroupGrid);

            StringBuilder sbScript = new StringBuilder();
            sbScript.AppendFormat("var approveDeleteQuestion = \"{0}\";\n" +
"var applicationPath = \"" + ResolveUrl("~") + "\";\n" +
"var basePath = \"" + Request.Url.GetLeftPart(UriPartial.Authority) + Request.ApplicationPath + "\";\n",
            Resources.RsAlerts.ApproveRemoveEmployeeQuestion);
            Page.ClientScript.RegisterStartupScript(typeof(Page), "register", sbScript.ToString(), true);
        }

        private void CreateColumns()
        {
            GridTemplateColumn GMColumn = new GridTemplateColumn();
            GMColumn.ItemTemplate = new GroupManangerColumnTemplate(new OrganizationRole(-1, RolesInGroup.GroupManagerColumnName, RolesInGroup.GroupManagerColumnName, string.Empty, false, true), this);

            GMColumn.AllowFiltering = false;
            GMColumn.HeaderText = AntiXss.HtmlEncode(Resources.RsText.GroupManager);
            GMColumn.HeaderTooltip = AntiXss.HtmlEncode(Resources.RsText.GroupManager);
            GMColumn.UniqueName = "GroupManagerColumn";
            GMColumn.ItemStyle.CssClass = "administration-grid-column administration-grid-role-column administration-grid-gm-role-column";
            GMColumn.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
            RolesInGroupGrid.MasterTableView.Columns.Add(GMColumn);

            var orgRoles = ObsService.GetOrganizationRoles().OrderBy(y => y.RoleTitle);
            

            foreach (var role in orgRoles)
            {
                GridTemplateColumn column = new GridTemplateColumn();
                column.ItemTemplate = new RoleColumnTemplate(role, this);
                column.AllowFiltering = false;
                column.HeaderText = AntiXss.HtmlEncode(role.RoleTitle);
                column.ItemStyle.CssClass = "administration-grid-column administration-grid-role-column";
                column.HeaderTooltip = role.RoleTitle;
                column.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
                RolesInGroupGrid.MasterTableView.Columns.Add(column);
            }
        }

        protected void AddEmployeeLinkClick(object sender, EventArgs e)
        {
            RolesInGroupGrid.MasterTableView.InsertItem();
        }

        private class RoleColumnTemplate : ITemplate
        {
            protected IWorkflowEngine Engine
            {
                get { return owner.Engine; }
            }

            protected int GroupId
            {
                get { return owner.GroupId; }
            }

            protected OrganizationRole Role
            {
                get { return this.role; }
            }

            protected IObsService ObsService
            {
                get { return owner.ObsService; }
            }

            private CheckBox roleCheckBox;
            private OrganizationRole role;

            private RolesInGroup owner;

            public RoleColumnTemplate(OrganizationRole role, RolesInGroup owner)
            {
                this.role = role;
                this.owner = owner;
            }

            public void InstantiateIn(Control container)
            {
                roleCheckBox = new CheckBox();
                roleCheckBox.AutoPostBack = true;
                roleCheckBox.CheckedChanged += OnRoleCheckedChanged;
                roleCheckBox.DataBinding += OnRoleDataBinding;
                roleCheckBox.Enabled = true;
                container.Controls.Add(roleCheckBox);
            }



            protected virtual void OnRoleCheckedChanged(object sender, EventArgs e)
            {
                CheckBox checkBox = (CheckBox)sender;

                int userId;
                if (int.TryParse(checkBox.Attributes["UserId"], out userId) && userId > 0)
                {
                    if (checkBox.Checked.HasValue && checkBox.Checked.Value)
                    {
                        AddRole(userId);
                    }
                    else
                    {
                        RemoveRole(userId);
                    }
                }
            }

            protected void OnRoleDataBinding(object sender, EventArgs e)
            {
                CheckBox checkBox = (CheckBox)sender;
                var dt = (ObjectDataRecord)((GridDataItem)checkBox.NamingContainer).DataItem;
                checkBox.Attributes.Add("UserId", dt.GetValue<int>("fldEmployeeId").ToString());

                int value = dt.GetValue<int>(this.Role.RoleTitle);
                checkBox.Checked = value > 0;
            }

            protected virtual void AddRole(int userId)
            {
                if (ObsService.GetOrganizationRoleById(this.Role.RoleId).IsDistinctInGroup)
                {
                    var roles = ObsService.GetRoleAssignmentsForGroup(this.GroupId);
                    if (roles.Any(r => r.TitleId == this.Role.RoleId))
                    {
                        ScriptManager.RegisterClientScriptBlock(owner.UpdatePanel1, typeof(Control), "message", "showMessage =true; " +
                                                                " message = \"" + System.Web.HttpUtility.JavaScriptStringEncode(string.Format(Resources.RsAlerts.ExDistinctOrganizationRoleUsedMoreThanOnce, Role.RoleTitle)) + "\";", true);
                        return;
                    }
                }
                ObsService.AddUserRoleToGroup(GroupId, userId, this.Role.RoleId);
            }

            protected virtual void RemoveRole(int userId)
            {
                ObsService.DeleteUserRoleFromGroup(GroupId, userId, this.Role.RoleId);
            }
        }

        private class GroupManangerColumnTemplate : RoleColumnTemplate
        {
            public GroupManangerColumnTemplate(OrganizationRole role, RolesInGroup owner)
                : base(role, owner)
            { }

            protected override void RemoveRole(int userId)
            {
                ObsService.RevokeUserAsGroupManager(GroupId, userId);
            }

            protected override void AddRole(int userId)
            {
                ObsService.SetUserAsGroupManager(GroupId, userId);
            }
        }
    }
}
