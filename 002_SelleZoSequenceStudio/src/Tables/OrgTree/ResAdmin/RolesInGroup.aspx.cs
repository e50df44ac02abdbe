/*
 * Lets an administrator set which organization roles each member of one group holds, using a grid
 * with one checkbox column per role plus a group-manager column placed first. The columns are
 * built during page init from the role list sorted by title. The grid is bound again in every
 * pre-render from a paged view filtered by the group id, so changes made by postback handlers
 * earlier in the same request already show in the response. Each checkbox posts back when changed,
 * and its column template asks the service to add or remove that role for the row's employee; the
 * group-manager template replaces those two calls with its own. An add link opens the grid's
 * insert form with an employee combo box, and each row has a remove button that takes the employee
 * out of the group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Views.Groups;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Studio.Utility;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Studio.Workflows.WorkflowInbox;
using SelleZo.Sequence.Views.Filters;
using Button = SelleZo.Sequence.Forms.Web.UI.Controls.Button;
using CheckBox = SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox;
using Label = System.Web.UI.WebControls.Label;
using GridTemplateColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridTemplateColumn;
using GridEditFormInsertItem = SelleZo.Rad.Web.UI.GridEditFormInsertItem; // the grid creates the Rad grid's insert item

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    /// <summary>
    /// This page is used to define the roles that users have in an organziation group. 
    /// </summary> 
    public class RolesInGroup : BasePages.ObsGroupSecuredPage
    {
        /// <summary>
        /// Parsed from the "GroupId" query value on first use and then cached in view state, so
        /// later postbacks keep reusing the first value.
        /// </summary>
        private int GroupId
        {
            get
            {
                if (ViewState["GroupId"] == null)
                    ViewState["GroupId"] = GetGroupId(Request.QueryString["GroupId"]);
                return ViewState.Get<int>("GroupId");
            }
        }

        /// <summary>
        /// Serves as both the name and the title of the placeholder role behind the group-manager
        /// column; that role is given the id -1.
        /// </summary>
        private const string GroupManagerColumnName = "Group Manager";

        protected Label explanationLabel;
        protected UpdatePanel UpdatePanel1;
        protected DataSource EmployeesNotInGroupDataSource;
        protected Grid RolesInGroupGrid;

        /// <summary>
        /// Fetched from the service on every access rather than cached.
        /// </summary>
        private Group Group
        {
            get
            {
                return ObsService.GetGroupById(GroupId);
            }
        }

        protected LinkButton addEmployeeLink;
        protected Button closeButton;

        /// <summary>
        /// The dynamic columns must exist before view state is loaded and postback events are
        /// raised, so that the checkbox templates are recreated on each postback and their
        /// CheckedChanged events can fire.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            CreateColumns();
        }

        /// <summary>
        /// Loads the inherited group field before base pre-init runs;
        /// InitializePermissionViolationMessage reads that field for its text.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            int groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Attached in code, so inserts submitted from the grid's insert form reach
            // OnRolesInGroupGridInsertCommand.
            RolesInGroupGrid.InsertCommand += OnRolesInGroupGridInsertCommand;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The title, labels, close link and client variables are set only on the first
            // request, not on postbacks.
            if (!Page.IsPostBack)
            {
                // The user's Ltr flag decides whether the grid table reads left-to-right or
                // right-to-left.
                string dir = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
                RolesInGroupGrid.MasterTableView.Attributes.Add("dir", dir);
                ((ObsMaster)Master).PageTitle = RsFieldLabels.RolesInGroup + " " + AntiXss.HtmlEncode(Group.DisplayName);
                explanationLabel.Text = RsText.RolesInGroupExplanation;
                closeButton.Text = RsText.Close;
                addEmployeeLink.Text = "+ " + RsText.AddEmployee;
                closeButton.NavigateUrl = string.Format("../EmployeesInGroup.aspx?GroupId={0}", GroupId);

                RegisterJSVariables();
            }

            // Binding happens here, after the click and checked-changed handlers have run, so the
            // grid reflects what they changed.
            try
            {
                var viewService = GetService<IEmployeesRolesInGroupViewService>();
                var settings = viewService.CreateViewSettings() as GroupViewSettings;
                settings.PageSize = RolesInGroupGrid.PageSize;
                // The grid's page index starts at zero, but the view's page number starts at one:
                // index 0 becomes PageNum 1.
                settings.PageNum = RolesInGroupGrid.CurrentPageIndex + 1;
                settings.GroupId = GroupId;
                using (var dataReader = viewService.GetView(settings))
                {
                    var objectDataRecordItems = new List<ObjectDataRecord>();
                    var enumerator = dataReader.GetEnumerator();
                    while (enumerator.MoveNext())
                        objectDataRecordItems.Add((ObjectDataRecord)enumerator.Current);
                    // TotalRows is read only after all rows have been enumerated, and it lets the
                    // grid show pager links beyond the one loaded page.
                    RolesInGroupGrid.VirtualItemCount = settings.TotalRows;
                    RolesInGroupGrid.DataSource = objectDataRecordItems;
                    RolesInGroupGrid.DataBind();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the page still renders.
                DiagnosticUtility.EventLog.LogError("LoadEmployeesGrid", ex.Message, ex);
            }
        }

        /// <summary>
        /// Depends on OnPreInit having already loaded the group.
        /// </summary>
        protected override void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = string.Format("You don't have sufficient permissions to change roles in the '{0}' department.", group.DisplayName);
        }

        /// <summary>
        /// Handles three kinds of grid item. Data rows get the HTML-encoded employee name, an email
        /// tooltip, and the employee id on the remove button. Header cells get localized captions.
        /// The insert form gets its combo box and validator texts.
        /// </summary>
        protected void RolesInGroupGridItemDataBound(object sender, GridItemEventArgs e)
        {
            GridDataItem gridDataItem = e.Item as GridDataItem;
            GridHeaderItem gridHeaderItem = e.Item as GridHeaderItem;
            GridCommandItem gridCommandItem = e.Item as GridCommandItem;

            GridEditFormInsertItem editFormInsertItem = e.Item as GridEditFormInsertItem;

            if (gridDataItem != null)
            {
                var rowItem = gridDataItem.DataItem as ObjectDataRecord;

                var personalDetails = gridDataItem["EmployeeNameColumn"];
                personalDetails.ToolTip = rowItem.GetValue<string>("Email");
                personalDetails.FindControl<Forms.Web.UI.Controls.Label>("EmployeeName").Text = AntiXss.HtmlEncode(rowItem.GetValue<string>("EmployeeName"));

                var removeColumn = gridDataItem["RemoveColumn"];
                Button removeButton = removeColumn.FindControl<Button>("RemoveEmployee");
                // OnRemoveButtonClick parses this id back from CommandArgument.
                removeButton.CommandArgument = rowItem.GetValue<int>("fldEmployeeId").ToString();
                removeButton.ToolTip = RsAlerts.RemoveEmployeeFromGroup;
            }
            else if (gridHeaderItem != null)
            {
                // Expects the header cell's first child to be a literal holding the caption.
                var personalDetails = gridHeaderItem["EmployeeNameColumn"];
                // Set the Name column as per languge
                ((LiteralControl)personalDetails.Controls[0]).Text = RsText.Name;

                var removeColumn = gridHeaderItem["RemoveColumn"];
                ((LiteralControl)removeColumn.Controls[0]).Text = RsText.Remove;
            }
            else if (editFormInsertItem != null)
            {
                var cmbEmployees = editFormInsertItem.FindControl<ComboBox>("cmbEmployees");
                cmbEmployees.EmptyMessage = RsText.SelectEmployee;
                // Makes the combo box reachable from client script.
                RegisterControlOnClient(this, cmbEmployees);

                var cmbEmployeesCV = editFormInsertItem.FindControl<CustomValidator>("cmbEmployeesCustomValidator");
                cmbEmployeesCV.ErrorMessage = RsAlerts.MustSelectEmployee;
            }
        }

        /// <summary>
        /// An empty or non-numeric selection adds no one. Either way the grid goes back to its
        /// first page before it is bound again in pre-render.
        /// </summary>
        protected void OnRolesInGroupGridInsertCommand(object sender, GridCommandEventArgs e)
        {
            ComboBox cb = e.Item.FindControl<ComboBox>("cmbEmployees");
            int employeeId;
            if (int.TryParse(cb.SelectedValue, out employeeId))
            {
                ObsService.AddUserToGroup(employeeId, GroupId, 0, false, false);
            }
            RolesInGroupGrid.CurrentPageIndex = 0;
        }

        /// <summary>
        /// The id comes from the CommandArgument set during data binding. A value of "0", or text
        /// that does not parse, removes no one.
        /// </summary>
        protected void OnRemoveButtonClick(object sender, EventArgs e)
        {
            SelleZo.Sequence.Forms.Web.UI.Controls.Button button = sender as SelleZo.Sequence.Forms.Web.UI.Controls.Button;
            int deleteId;
            if (int.TryParse(button.CommandArgument.ToString(), out deleteId))
            {
                if (deleteId != 0)
                    ObsService.RemoveUserFromGroup(deleteId, GroupId);
            }
        }

        /// <summary>
        /// Builds the data context for the employee picker over the "sys:Employees" namespace.
        /// </summary>
        protected void EmployessDataSourceContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            e.DataContext = DataContextManager.CreateDataContext((EntityNamespace)"sys:Employees", this);
        }

        /// <summary>
        /// Passes this page's group id as the "GroupId" where-parameter of the picker's query.
        /// </summary>
        protected void EmployessDataSourceSelecting(object sender, EntityDataSourceSelectEventArgs e)
        {
            ((IDictionary<string, object>)e.WhereParameters)["GroupId"] = GroupId;
        }

        /// <summary>
        /// Defines a global approveDeleteQuestion variable that client script can use for the
        /// remove confirmation.
        /// </summary>
        private void RegisterJSVariables()
        {
            RegisterControlOnClient(this, RolesInGroupGrid);

            var sb = new StringBuilder();
            sb.AppendFormat("var approveDeleteQuestion = \"{0}\";\n", RsAlerts.ApproveRemoveEmployeeQuestion);

            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "register", sb.ToString(), true);
        }

        /// <summary>
        /// The group-manager column comes first, then one column per role in RoleTitle order. Each
        /// cell reads the record field named after its role's title (see OnRoleDataBinding).
        /// </summary>
        private void CreateColumns()
        {
            // add the group manager column first
            var gmCol = new GridTemplateColumn()
            {
                ItemTemplate = new GroupManagerColumnTemplate(new OrganizationRole(-1, GroupManagerColumnName, GroupManagerColumnName, string.Empty, false, true), this),
                AllowFiltering = false,
                HeaderText = AntiXss.HtmlEncode(RsText.GroupManager),
                HeaderTooltip = AntiXss.HtmlEncode(RsText.GroupManager),
                UniqueName = "GroupManagerColumn",
                ItemStyle = { CssClass = "administration-grid-column administration-grid-role-column administration-grid-gm-role-column" },
                HeaderStyle = { HorizontalAlign = HorizontalAlign.Center }
            };
            RolesInGroupGrid.MasterTableView.Columns.Add(gmCol);

            var roles = ObsService.GetOrganizationRoles().OrderBy(y => y.RoleTitle);

            foreach (var role in roles)
            {
                var templateColumn = new GridTemplateColumn()
                {
                    ItemTemplate = new RoleColumnTemplate(role, this),
                    AllowFiltering = false,
                    HeaderText = AntiXss.HtmlEncode(role.RoleTitle),
                    ItemStyle = { CssClass = "administration-grid-column administration-grid-role-column" },
                    HeaderTooltip = role.RoleTitle,
                    HeaderStyle = { HorizontalAlign = HorizontalAlign.Center }
                };

                RolesInGroupGrid.MasterTableView.Columns.Add(templateColumn);
            }
        }

        /// <summary>
        /// The grid calls InstantiateIn once for each cell, so roleCheckBox only holds the most
        /// recent checkbox; the handlers therefore work from sender instead. The service and group
        /// id are reached through the owning page.
        /// </summary>
        class RoleColumnTemplate : ITemplate
        {
            private CheckBox roleCheckBox;
            private OrganizationRole role;
            private RolesInGroup owner;

            protected Runtime.IWorkflowEngine Engine { get { return owner.Engine; } }

            protected int GroupId { get { return owner.GroupId; } }
            protected OrganizationRole Role { get { return role; } }
            protected Runtime.IObsService ObsService { get { return owner.ObsService; } }

            public RoleColumnTemplate(OrganizationRole role, RolesInGroup owner)
            {
                this.role = role;
                this.owner = owner;
            }

            public void InstantiateIn(Control container)
            {
                // Create the check box control.
                roleCheckBox = new CheckBox();
                // Set its properties.
                roleCheckBox.AutoPostBack = true;
                // Checking or unchecking posts back at once, and this handler then applies the
                // change.
                roleCheckBox.CheckedChanged += new EventHandler(OnRoleCheckedChanged);
                roleCheckBox.DataBinding += new EventHandler(OnRoleDataBinding);
                roleCheckBox.Enabled = true;
                container.Controls.Add(roleCheckBox);
            }

            /// <summary>
            /// Reads the employee id that data binding stored in the checkbox's "UserId" attribute.
            /// If it is missing, non-numeric or not positive, nothing changes. Otherwise checked
            /// adds the role and unchecked removes it.
            /// </summary>
            protected virtual void OnRoleCheckedChanged(object sender, EventArgs e)
            {
                CheckBox chk = (CheckBox)sender;
                int userId;
                if (int.TryParse(chk.Attributes["UserId"], out userId) && userId > 0)
                {
                    if (chk.Checked == true)
                    {
                        AddRole(userId);
                    }
                    else
                    {
                        RemoveRole(userId);
                    }
                }
            }

            /// <summary>
            /// Reads the row's field named after the role title; any value above zero ticks the
            /// box. For example, a value of 1 gives a checked box and 0 an unchecked one. The
            /// group-manager column reads the "Group Manager" field.
            /// </summary>
            protected void OnRoleDataBinding(object sender, EventArgs e)
            {
                CheckBox chk = (CheckBox)sender;
                GridDataItem container = (GridDataItem)chk.NamingContainer;
                var record = (ObjectDataRecord)container.DataItem;
                chk.Attributes.Add("UserId", record.GetValue<int>("fldEmployeeId").ToString());
                var val = record.GetValue<int>(Role.RoleTitle);
                chk.Checked = val > 0;
            }

            /// <summary>
            /// Fetches the role again by id to read IsDistinctInGroup. If the role is distinct and
            /// any assignment in the group already has this title id, no change is made. Instead, a
            /// script registered with the update panel sets showMessage and a JavaScript-encoded
            /// message naming the role.
            /// </summary>
            protected virtual void AddRole(int userId)
            {
                var role = ObsService.GetOrganizationRoleById(Role.RoleId);

                if (role.IsDistinctInGroup && ObsService.GetRoleAssignmentsForGroup(GroupId).Any(r => r.TitleId == Role.RoleId))
                {
                    ScriptManager.RegisterClientScriptBlock(
                        owner.UpdatePanel1,
                        typeof(System.Web.UI.Control),
                        "message",
                        "showMessage =true;  message = \"" +
                            System.Web.HttpUtility.JavaScriptStringEncode(string.Format(RsAlerts.ExDistinctOrganizationRoleUsedMoreThanOnce, Role.RoleTitle)) +
                        "\";",
                        true);
                }
                else
                {
                    ObsService.AddUserRoleToGroup(GroupId, userId, Role.RoleId);
                }
            }

            protected virtual void RemoveRole(int userId)
            {
                ObsService.DeleteUserRoleFromGroup(GroupId, userId, Role.RoleId);
            }
        }

        /// <summary>
        /// Keeps the base checkbox binding but sets or revokes group manager in place of adding or
        /// removing a role, so the distinct-role check is not applied here.
        /// </summary>
        class GroupManagerColumnTemplate : RoleColumnTemplate
        {
            public GroupManagerColumnTemplate(OrganizationRole role, RolesInGroup owner) : base(role, owner) { }

            protected override void RemoveRole(int userId)
            {
                ObsService.RevokeUserAsGroupManager(GroupId, userId);
            }

            protected override void AddRole(int userId)
            {
                ObsService.SetUserAsGroupManager(GroupId, userId);
            }
        }

        /// <summary>
        /// Opens the insert form; RolesInGroupGridItemDataBound then fills in its combo box and
        /// validator texts.
        /// </summary>
        protected void AddEmployeeLinkClick(object sender, EventArgs e)
        {
            RolesInGroupGrid.MasterTableView.InsertItem();
        }
    }
}
