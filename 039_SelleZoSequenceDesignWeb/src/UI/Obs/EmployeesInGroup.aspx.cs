/*
 * Lists the employees of one department group in a grid and lets the user remove them, move them
 * to another group or open their edit page. The grid's entity data source reads sys:Employees
 * through a data context created for this page and keeps the rows whose OrganizationId equals the
 * group id. On the first request, OnPreRender fills localized texts and per-group URLs into the
 * columns. The grid events localize the headers and shape each row. The RemoveFromGroup command
 * removes the membership through ObsService and rebinds the grid.
 */
#region Using Directives

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using Label = System.Web.UI.WebControls.Label;
using GridButtonColumn = SelleZo.Rad.Web.UI.GridButtonColumn;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.UI.Controls.Grids.GridCommandArgs;
using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public class EmployeesInGroup : ObsGroupSecuredPage
    {
        protected Grid EmployeesInGroupGrid;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource EmployeesInGroupDataSource;

        #region Properties

        /// <summary>
        /// Read from the query string once and cached in view state, so postbacks reuse the first
        /// request's id.
        /// </summary>
        private Int32 GroupId
        {
            get
            {
                if (ViewState["GroupId"] == null)
                {
                    ViewState["GroupId"] = GetGroupId(Request.QueryString["GroupId"]);
                }

                return ViewState.Get<Int32>("GroupId");
            }
        }

        private String GroupKey
        {
            get
            {
               return GroupId == 8 ? "a" : "a" + GroupId;
            }
        }

        /// <summary>
        /// Each access asks ObsService for the group again; OnPreRender reads it twice.
        /// </summary>
        private Group Group { get { return ObsService.GetGroupById(GroupId); } }

        #endregion

        #region Overrides

        protected override void OnPreInit(EventArgs e)
        {
            var groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if(!Page.IsPostBack)
            {
                // Columns are looked up by name and changed only if they are present as the
                // expected column type. A missing or differently typed column is skipped.
                var deleteColumn = EmployeesInGroupGrid.MasterTableView.GetColumnSafe("DeleteEmployeeColumn") as GridButtonColumn;

                if (deleteColumn != null)
                {
                    // The group name is appended, in double quotes, to the localized question
                    // shown before removal.
                    deleteColumn.ConfirmTextFormatString = Resources.RsAlerts.ApproveRemoveEmployeeFromGroupQuestion + "\"" + Group.DisplayName + "\"";
                    deleteColumn.Text = Resources.RsAlerts.RemoveEmployeeFromGroup;
                }

                var moveToGroupColumn = EmployeesInGroupGrid.MasterTableView.GetColumnSafe("MoveToGroupColumn") as GridHyperLinkColumn;

                if (moveToGroupColumn != null)
                {
                    // Right-to-left users get the mirrored move icon.
                    if (!CurrentUser.CurrentUserInfo.Ltr) moveToGroupColumn.ImageUrl = moveToGroupColumn.ImageUrl.Replace("grid-move.png", "grid-move-rtl.png");
                    // Example: for group 12 the format becomes
                    // MoveToGroup.aspx?GroupId=12&EmpId={0}, and the grid fills {0} from each
                    // row's bound field.
                    moveToGroupColumn.DataNavigateUrlFormatString = "MoveToGroup.aspx?GroupId=" + GroupId + "&EmpId={0}";
                }

                if(!CurrentUser.CurrentUserInfo.Ltr)
                {
                    Form.Style.Add("direction", "rtl");
                }

                ((ObsMaster)Master).PageTitle = string.Format("{0} {1}", Resources.RsFieldLabels.UsersIn, Group.DisplayName);
                // Exposes the group id to client script as a global string variable named groupId.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "groupId", string.Format("var groupId=\"{0}\";", GroupId), true);
            }
        }

        #endregion

        protected override string GetPermissionViolationMessage()
        {
            return string.Format("You don't have sufficient permissions to view employees in the '{0}' department.", group.DisplayName);
        }

        #region Events

        protected void EmployeesInGroupDataSourceContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            // Every query of the data source runs against a data context for the sys:Employees
            // namespace, with this page as the service provider.
            e.DataContext = DataContextManager.CreateDataContext( (EntityNamespace)"sys:Employees", this );
        }

        protected void EmployeesInGroupDataSourceSelecting(object sender, EntityDataSourceSelectEventArgs e)
        {
            // Restricts the selection to rows whose OrganizationId equals the group id.
            e.WhereParameters.Add("OrganizationId", GroupId);
        }

        protected void EmployeesInGroupGridPreRender(object sender, EventArgs e)
        {
            // Takes the first header item. In the sortable columns the caption sits in a
            // LinkButton that is the cell's first control; the remaining columns take the text
            // directly on the cell.
            GridHeaderItem headerItem = (GridHeaderItem)EmployeesInGroupGrid.MasterTableView.GetItems(GridItemType.Header)[0];
            ((LinkButton)headerItem["LastNameColumn"].Controls[0]).Text = Resources.RsFieldLabels.LastName;
            ((LinkButton)headerItem["FirstNameColumn"].Controls[0]).Text = Resources.RsFieldLabels.FirstName;
            ((LinkButton)headerItem["EmailColumn"].Controls[0]).Text = Resources.RsFieldLabels.Email;
            ((LinkButton)headerItem["IsGroupManagerColumn"].Controls[0]).Text = Resources.RsFieldLabels.GroupManager;
            headerItem["DeleteEmployeeColumn"].Text = Resources.RsFieldLabels.Remove;
            headerItem["MoveToGroupColumn"].Text = Resources.RsFieldLabels.MoveToGroup;
            headerItem["RolesColumn"].Text = Resources.RsFieldLabels.Roles;
            headerItem["EditUserColumn"].Text = Resources.RsText.Edit;
        }

        protected void EmployeesInGroupGridItemCommand(object sender, GridCommandEventArgs e)
        {
            // Only the RemoveFromGroup command is handled. The employee id comes from the row's
            // data key, the membership is removed, the grid rebinds with fresh data and the event
            // is marked cancelled.
            if (e.CommandName == "RemoveFromGroup")
            {
                GridDataItem item = (GridDataItem)e.Item;
                int employeeId = Convert.ToInt32(item.GetDataKeyValue("EmployeeId"));

                ObsService.RemoveUserFromGroup(employeeId, GroupId);
                EmployeesInGroupGrid.Rebind();
                e.Canceled = true;
            }
        }

        protected void EmployeesInGroupGridItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = (GridDataItem)(e.Item);

                IDataRow p = (IDataRow)item.DataItem;
                var btn = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.Button>("EditEmployeeButton");
                if (btn != null)
                {
                    // The edit link passes the employee id and the group id; the other query
                    // parameters are left empty.
                    btn.NavigateUrl = string.Format("../UpdateEmployee.aspx?Id={0}&PageNum=&StartFrom=&opener=orgTree&groupID={1}&tableId=&queryPath=sys:Employees/Employees", p["EmployeeId"], GroupId);
                    btn.ToolTip = Resources.RsFieldLabels.EditEmployeeDetails;
                }

                var label = item.FindControl<Label>("RolesLabel");
                if (label != null)
                {
                    // A null Roles value becomes an empty string. Roles longer than 20 characters
                    // are cut for display: "Sales, Support, Managers" becomes "Sales, Support,
                    // Mana..." (HTML-encoded), while the tool tip keeps the full text.
                    var rolesText = p.Field<String>("Roles") ?? String.Empty;
                    if (rolesText.Length > 20)
                    {
                        label.Text = (rolesText.Substring(0, 20) + "...").HtmlEncode();
                    }
                    else
                    {
                        label.Text = rolesText.HtmlEncode();
                    }
                    label.ToolTip = rolesText;
                }
            }
            else if (e.Item.ItemType == GridItemType.Pager)
            {
                // The pager's page-size label and combo are hidden, so the page size cannot be
                // changed here.
                var pagerItem = (GridPagerItem)e.Item;
                var changePageSizeLabel = (Label)pagerItem.FindControl("ChangePageSizeLabel");
                var pageSizeCombobox = (RadComboBox)pagerItem.FindControl("PageSizeComboBox");

                changePageSizeLabel.Visible = false;
                pageSizeCombobox.Visible = false;
            }
        }

        #endregion
    }
}
