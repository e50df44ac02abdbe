/*
 * Lists the employees of one organization group in a grid and lets the user remove them from the
 * group or open pages to move or edit them. OnPreInit loads the group into the base page's group
 * field, while the GroupId property caches the query-string id in ViewState for later events. The
 * data source handlers build an "sys:Employees" context and filter it by OrganizationId. The grid
 * handlers localize the headers, fill per-row links and role text, and process the remove command.
 * Column texts, right-to-left layout, the page title and a client groupId variable are set only on
 * the first request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Studio.Controls;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	using GridButtonColumn = SelleZo.Rad.Web.UI.GridButtonColumn; // the Rad grid's own
	using Label = System.Web.UI.WebControls.Label; // the page's own web controls
	 /// <summary>
		/// Represents a web page for displaying department employees.
		/// </summary>
	public partial class EmployeesInGroup : Studio.BasePages.ObsGroupSecuredPage
	{
		/// <summary>
		/// Parsed from the query string on first use and then kept in ViewState, so postbacks reuse
		/// the same id.
		/// </summary>
		private int GroupId
		{
			get
			{
				if (ViewState["GroupId"] == null)
				{
					ViewState["GroupId"] = GetGroupId(Request.QueryString["GroupId"]);
				}
				 
				return ViewState.Get<int>("GroupId");
			   
			}
		}

		private string GroupKey
		{
			get
			{
				// For GroupId 8 the key is just "a"; any other id is appended, so 12 gives "a12".
				return GroupId != 8 ? "a" + GroupId : "a";
			}
		}

		private Group Group
		{
			get
			{
				// Each read fetches the group again through ObsService; nothing is cached here.
				return ObsService.GetGroupById(GroupId);
			}
		}

		protected override void OnPreInit(EventArgs e)
		{
			// Request[...] searches the query string, form, cookies and server variables, unlike
			// the GroupId property, which reads only the query string.
			int groupId = GetGroupId(Request["GroupId"]);
			// Assigned before base.OnPreInit, so anything the base page does during PreInit can
			// already use the group, as InitializePermissionViolationMessage does with its
			// DisplayName.
			group = ObsService.GetGroupById(groupId);
			base.OnPreInit(e);
		}

		/// <summary>
		/// Raises the <see cref="E:PreRender"/> event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Column settings, form direction, title and client script are applied only when the
			// page is first requested.
			if (!Page.IsPostBack)
			{
				GridButtonColumn deleteColumn = EmployeesInGroupGrid.MasterTableView.GetColumnSafe("DeleteEmployeeColumn") as GridButtonColumn;

				if (deleteColumn != null)
				{
					// The confirm prompt is the localized question followed by the group name in
					// double quotes.
					deleteColumn.ConfirmTextFormatString = RsAlerts.ApproveRemoveEmployeeFromGroupQuestion + "\"" + Group.DisplayName + "\"";
					deleteColumn.Text = RsAlerts.RemoveEmployeeFromGroup;
				}

				GridHyperLinkColumn moveEmployeeColumn = EmployeesInGroupGrid.MasterTableView.GetColumnSafe("MoveToGroupColumn") as GridHyperLinkColumn;
				if (moveEmployeeColumn != null)
				{
					if (!CurrentUser.CurrentUserInfo.Ltr)
					{
						// In right-to-left mode the move icon is swapped for its mirrored version.
						moveEmployeeColumn.ImageUrl = moveEmployeeColumn.ImageUrl.Replace("grid-move.png", "grid-move-rtl.png");
					}
					// {0} is left for the grid to fill per row, so each link carries this group's
					// id and that row's employee.
					moveEmployeeColumn.DataNavigateUrlFormatString = "MoveToGroup.aspx?GroupId=" + GroupId + "&EmpId={0}";
				}

				if (!CurrentUser.CurrentUserInfo.Ltr)
				{
					Form.Style.Add("direction", "rtl");
				}

				(Master as ObsMaster).PageTitle = string.Format("{0} {1}", RsFieldLabels.UsersIn, AntiXss.HtmlEncode(Group.DisplayName));

				// Exposes the id to client script as a global string variable, e.g. var
				// groupId="12";.
				Page.ClientScript.RegisterClientScriptBlock(GetType(), "groupId", string.Format("var groupId=\"{0}\";", GroupId), true);

			}
		}

		/// <summary>
		/// Initializes the default message used when user doesn't have sufficient permissions
		/// </summary>
		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage = string.Format("You don't have sufficient permissions to view employees in the '{0}' department.", group.DisplayName);
		}

		protected void EmployeesInGroupDataSourceContextCreating(object sender, EntityDataSourceContextEventArgs e)
		{
			// Each select uses a fresh data context on the "sys:Employees" model, created with
			// this page passed in.
			e.DataContext = DataContextManager.CreateDataContext("sys:Employees", this); 
		}

		protected void EmployeesInGroupDataSourceSelecting(object sender, EntityDataSourceSelectEventArgs e)
		{
			// Restricts the grid to employees whose OrganizationId equals this page's group.
			e.WhereParameters.Add("OrganizationId", GroupId);
		}

		protected void EmployeesInGroupGridPreRender(object sender, EventArgs e)
		{
			// Takes the first header item, so the grid must render a header; the four sortable
			// columns hold a LinkButton as their first control, while the remaining headers take
			// plain cell text.
			GridHeaderItem headerItem = (GridHeaderItem)EmployeesInGroupGrid.MasterTableView.GetItems(GridItemType.Header)[0];
			((LinkButton)headerItem["LastNameColumn"].Controls[0]).Text = RsFieldLabels.LastName;
			((LinkButton)headerItem["FirstNameColumn"].Controls[0]).Text = RsFieldLabels.FirstName;
			((LinkButton)headerItem["EmailColumn"].Controls[0]).Text = RsFieldLabels.Email;
			((LinkButton)headerItem["IsGroupManagerColumn"].Controls[0]).Text = RsFieldLabels.GroupManager;
			headerItem["DeleteEmployeeColumn"].Text = RsFieldLabels.Remove;
			headerItem["MoveToGroupColumn"].Text = RsFieldLabels.MoveToGroup;
			headerItem["RolesColumn"].Text = RsFieldLabels.Roles;
			headerItem["EditUserColumn"].Text = RsText.Edit;
		}

		/// <summary>
		/// Waits for command to be executed and processes it.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SelleZo.Rad.Web.UI.GridCommandEventArgs"/> instance containing the event data.</param>
		protected void EmployeesInGroupGridItemCommand(object sender, GridCommandEventArgs e)
		{
			if (e.CommandName == "RemoveFromGroup")
			{
				// The employee id comes from the row's EmployeeId data key, not from a command
				// argument.
				int employeeId = Convert.ToInt32(((GridDataItem)e.Item).GetDataKeyValue("EmployeeId"));

				bool IsRemoved = ObsService.RemoveUserFromGroup(employeeId, GroupId);
				
				// Rebinding reloads the list without the removed employee; Canceled stops the
				// grid's own handling of the command.
				EmployeesInGroupGrid.Rebind();
				e.Canceled = true;
			}
		}
			
		protected void EmployeesInGroupGridItemDataBound(object sender, GridItemEventArgs e)
		{

			if (e.Item is GridDataItem)
			{
				GridDataItem dataItem = (GridDataItem)e.Item;
				IDataRow row = (IDataRow)dataItem.DataItem;

				Forms.Web.UI.Controls.Button editUserButton = e.Item.FindControl<Forms.Web.UI.Controls.Button>("EditEmployeeButton");
				if (editUserButton != null)
				{
					// Builds the edit link from the row's EmployeeId and this group's id, leaving
					// the other query parameters empty.
					editUserButton.NavigateUrl = string.Format("../UpdateEmployee.aspx?Id={0}&PageNum=&StartFrom=&opener=orgTree&groupID={1}&tableId=&queryPath=sys:Employees/Employees", row["EmployeeId"], GroupId);
					editUserButton.ToolTip = RsFieldLabels.EditEmployeeDetails;
				}

				Label renderedRoleList = dataItem.FindControl<Label>("RolesLabel");
				if (renderedRoleList != null)
				{
					string roles = row.Field<string>("Roles") ?? string.Empty;
					// Role lists longer than 20 characters are cut to the first 20 plus "..."; the
					// tooltip keeps the full text. A null Roles value shows as empty.
					if (roles.Length > 20)
					{
						renderedRoleList.Text = AntiXss.HtmlEncode(roles.Substring(0, 20) + "...");
					}
					else
					{
						renderedRoleList.Text = AntiXss.HtmlEncode(roles);
					}

					// The tooltip holds the full, unencoded role list.
					renderedRoleList.ToolTip = roles;
				}
			}
			else if (e.Item.ItemType == GridItemType.Pager)
			{
				// Pager rows hide the page-size label and combo box; both controls must be present
				// in the pager, since the casts and Visible calls assume they are found.
				GridPagerItem pagerItem;
				pagerItem = (GridPagerItem)e.Item;
				Label pagedLabel = (Label)pagerItem.FindControl("ChangePageSizeLabel");
				pagedLabel.Visible = false;
				RadComboBox comboBox = (RadComboBox)pagerItem.FindControl("PageSizeComboBox");
				comboBox.Visible = false;
			}
		}
	}
}
