/*
 * Shows and edits the users assigned to a role in a grid inside an update panel, working on the
 * RoleAssignments collection kept by the base control. On the first pre-render with no collection,
 * it raises OnNeedDataSource, keeps the grid's data source as that collection and binds it. A user
 * picked in the search box is added as a new assignment for the request's roleId. A delete command
 * removes the row at its index. After each bind, the row count is reported through
 * OnRoleAssignmentsLoaded, and the last added or modified row is selected and scrolled into view
 * by a client script.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Obs;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class UserRoleAssignments : BaseRoleAssignmentsControl
	{
		protected ObsUserPicker UserSearchTextBox;
		protected UpdatePanel updatePanel;
		protected Grid UserGrid;

		/// <summary>
		/// This passes straight through to the update panel, so callers control whether postbacks
		/// from child controls refresh it.
		/// </summary>
		public override bool ChildrenAsTriggers
		{
			get
			{
				return updatePanel.ChildrenAsTriggers;
			}
			set
			{
				updatePanel.ChildrenAsTriggers = value;
			}
		}

		/// <summary>
		/// This maps to the grid's client-side scroll height.
		/// </summary>
		public override Unit ScrollHeight
		{
			get
			{
				return UserGrid.ClientSettings.Scrolling.ScrollHeight;
			}
			set
			{
				UserGrid.ClientSettings.Scrolling.ScrollHeight = value;
			}
		}

		protected override SelleZo.Sequence.Forms.Web.UI.Controls.Grid Grid
		{
			get { return UserGrid; }
		}

		protected override RoleAssignmentsDataSourceType DataSourceType
		{
			get { return RoleAssignmentsDataSourceType.User; }
		}

		protected void UserGrid_ItemDataBound(object sender, GridItemEventArgs e)
		{
			// Only data rows are filled. Header, footer and other item types are skipped.
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				var dataItem = (RoleAssignmentData)e.Item.DataItem;

				var nameLabel = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.Label>("NameLabel");
				var emailLabel = e.Item.FindControl<SelleZo.Sequence.Forms.Web.UI.Controls.Label>("EmailLabel");
				var deleteButton = e.Item.FindControl<ImageButton>("DeleteImageButton");

				nameLabel.Text = dataItem.EmployeeName;
				nameLabel.ToolTip = dataItem.EmployeeName;

				emailLabel.Text = dataItem.EmployeeEmail;
				emailLabel.ToolTip = dataItem.EmployeeEmail;

				// For example, row 3 renders "SelectRow('<grid client id>', 3); return
				// confirm(...)". Declining the confirm returns false and cancels the delete
				// postback.
				deleteButton.Attributes["onclick"] = string.Format("SelectRow('{0}', {1}); return confirm('Are you sure you want to delete this user?');", UserGrid.ClientID, e.Item.ItemIndex);

				// Marking this row selected lets the OnUserGridCreated script scroll it into view.
				if (dataItem == this.RoleAssignments.LastAddedOrModifiedAssignment)
				{
					e.Item.Selected = true;
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Each pre-render adds a trigger, so the picker's UserFound event refreshes this panel
			// asynchronously.
			AsyncPostBackTrigger searchBtnTrigger = new AsyncPostBackTrigger();
			searchBtnTrigger.ControlID = UserSearchTextBox.ID;
			searchBtnTrigger.EventName = "UserFound";
			updatePanel.Triggers.Add(searchBtnTrigger);

			// The script caps the table at the window width minus 140 px. It sets the first column
			// to the table width minus 50, and its labels to 15 px less. For example, a 1000 px
			// window with a 1200 px table gives an 860 px table, an 810 px column and 795 px
			// labels. It then scrolls the selected row into view.
			UserGrid.ClientSettings.ClientEvents.OnGridCreated = "OnUserGridCreated";
			ScriptManager.RegisterClientScriptBlock(this, GetType(), "UserGridCreated"
				, @"function OnUserGridCreated(sender, eventArgs) {
    var table = $("".rgMasterTable"");
    var firstTDs = $("".rgRow td:first-child, .rgAltRow td:first-child"");

    var windowWidth = $(window).width();
    var tableWidth = $(table).width();

    if (windowWidth - 140 < tableWidth)
    {
        tableWidth = windowWidth - 140;
        $(table).width(tableWidth);
    }       
        
    var width = tableWidth - 50;            
    $("".rgHeader:first-child"").width(width);
    $(firstTDs).width(width);
    $("".rgMasterTable col:first-child"").width(width);    

    width = width - 15;
    $("".rgRow td:first-child span:first-child.RadLabel, .rgAltRow td:first-child span:first-child.RadLabel, .rgRow td:first-child span:nth-child(2).RadLabel, .rgAltRow td:first-child span:nth-child(2).RadLabel"").width(width);

    var selectedRows = sender.get_masterTableView().get_selectedItems();
    
    if (selectedRows.length > 0)
    {
        var scrollArea = document.getElementById(sender.get_element().id + ""_GridData"");
        var row = selectedRows[0];
        
        //if the position of the selected row is below the viewable grid area  
        if (row) {
            if ((row.get_element().offsetTop - scrollArea.scrollTop) + row.get_element().offsetHeight + 20 > scrollArea.offsetHeight) {
                //scroll down to selected row  
                scrollArea.scrollTop = scrollArea.scrollTop + ((row.get_element().offsetTop - scrollArea.scrollTop) +
                row.get_element().offsetHeight - scrollArea.offsetHeight) + row.get_element().offsetHeight;
            }
            //if the position of the selected row is above the viewable grid area  
            else if ((row.get_element().offsetTop - scrollArea.scrollTop) < 0) {
                //scroll the selected row to the top  
                scrollArea.scrollTop = row.get_element().offsetTop;
            }
        }
    }
}", true);

			// The collection is null only before it has been loaded. The NeedDataSource handler is
			// expected to set UserGrid.DataSource, which is then kept as RoleAssignments.
			if (this.RoleAssignments == null)
			{
				this.OnNeedDataSource(this.UserGrid, new RoleAssignmentsNeedDataSourceEventArgs(RoleAssignmentsDataSourceType.User));
				this.RoleAssignments = (RoleAssignmentDataCollection)UserGrid.DataSource;

				UserGrid.DataBind();
			}
		}

		protected void UserSearchTextBox_UserFound(object sender, ObsUserPickerUserFoundEventArgs e)
		{
			var roleAssignments = this.RoleAssignments;
			int roleId;
			// If roleId is missing or not an integer, the picked user is ignored and the search
			// box is not cleared.
			if (int.TryParse(Request["roleId"], out roleId))
			{
				// The id is the current UTC tick count negated, so it is always negative. Entries
				// added at different ticks get different ids.
				var newAssignment = new RoleAssignmentData(DateTime.UtcNow.Ticks * -1
					, roleId
					, SelleZo.Sequence.Security.AccessControl.RoleAssignmentEntryType.User
					, assignedUserId: e.Id
					, employeeName: e.Name
					, employeeEmail: e.Email);

				roleAssignments.Add(newAssignment);
				UserGrid.DataSource = roleAssignments;
				UserGrid.Rebind();

				UserSearchTextBox.ClearSearchBox();
			}
		}

		protected void UserGrid_DataBound(object sender, EventArgs e)
		{
			// This runs after every bind and rebind, so listeners always get the current count,
			// including after adds and deletes.
			this.OnRoleAssignmentsLoaded(this.RoleAssignments.Count);
		}

		protected void UserGrid_DeleteCommand(object sender, GridCommandEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				var item = (GridDataItem)e.Item;
				int roleId;
				// The row is removed only when roleId parses, though its value is not used
				// further.
				if (int.TryParse(Request["roleId"], out roleId))
				{
					var assignments = this.RoleAssignments;
					// Removal by ItemIndex relies on the grid's row order matching the collection,
					// which holds because the collection itself is the data source.
					assignments.Remove(assignments[e.Item.ItemIndex]);
					this.UserGrid.DataSource = assignments;
					this.UserGrid.Rebind();
				}
			}
		}

		private static readonly object RoleAssignmentsLoadedEvent = new object();
	}
}
