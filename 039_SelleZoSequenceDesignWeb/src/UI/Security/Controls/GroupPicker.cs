/*
 * Lets a user build a list of OBS groups chosen through a group search box and shows each one in a
 * grid with its path and a delete button. The list is a sorted set kept in view state and reset on
 * first load. The GroupFound handler adds to it, the delete command removes from it, and both
 * rebind the grid from it. The last added group's row is drawn selected, and a client script run
 * on grid creation sizes the grid and scrolls to that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Obs;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
	public class GroupPicker : SequenceUserControl
	{
		protected ObsGroupPicker GroupSearchTextBox;
		protected UpdatePanel updatePanel;
		protected Grid GroupGrid;

		/// <summary>
		/// Resolved through GetService on each access.
		/// </summary>
		public Runtime.IObsService ObsService { get => GetService<Runtime.IObsService>(); }

		/// <summary>
		/// Created on demand and stored in view state; callers change the returned set in place
		/// without storing it back. Order and duplicates follow the comparison of
		/// EntitySelectedForPermission, so a group the set treats as present is not added twice.
		/// </summary>
		public SortedSet<EntitySelectedForPermission> PermissionList
		{
			get
			{	
				var permissions = ViewState.Get<SortedSet<EntitySelectedForPermission>>("Permissions");
				if (permissions == null)
				{
					permissions = new SortedSet<EntitySelectedForPermission>();
					ViewState.Set("Permissions", permissions);
				}
				return permissions;
			}
		}

		private string LastAddOrModifiedGroupId
		{
			get => ViewState.Get<string>("LastAddOrModifiedGroupId");
			set => ViewState.Set("LastAddOrModifiedGroupId", value);
		}

		protected void GroupGrid_ItemDataBound(object sender, GridItemEventArgs e)
		{			
			if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
			{
				var group = (EntitySelectedForPermission)e.Item.DataItem;

				var nameLabel = e.Item.FindControl<Label>("NameLabel");
				var pathLabel = e.Item.FindControl<Label>("PathLabel");
				var deleteImageButton = e.Item.FindControl<System.Web.UI.WebControls.ImageButton>("DeleteImageButton");

				nameLabel.Text = group.Name;
				nameLabel.ToolTip = group.Name;
				pathLabel.Text = group.Description;
				pathLabel.ToolTip = group.Description;
				// Selects the row on the client, then asks for confirmation; when confirm returns
				// false the delete postback is cancelled.
				deleteImageButton.Attributes["onclick"] = string.Format("SelectRow('{0}', {1}); return confirm('Are you sure you want to delete this group?');", GroupGrid.ClientID, e.Item.ItemIndex);

				if (LastAddOrModifiedGroupId == group.Id)
				{
					e.Item.Selected = true;
				}
			}
		}

		protected void GroupGrid_DeleteCommand(object sender, GridCommandEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{

				var editedItem = (GridDataItem)e.Item;

				var permissions = PermissionList;
				// The grid row index doubles as the set position because the grid is bound to the
				// set in enumeration order; the first row removes the set's first element.
				permissions.Remove(permissions.ElementAt(e.Item.ItemIndex));
				GroupGrid.DataSource = permissions;
				GroupGrid.Rebind();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Makes GroupFound from the search box an asynchronous trigger, so adding a group
			// refreshes only the update panel.
			var postBackTrigger = new System.Web.UI.AsyncPostBackTrigger();
			postBackTrigger.ControlID = GroupSearchTextBox.ID;
			postBackTrigger.EventName = "GroupFound";
			this.updatePanel.Triggers.Add(postBackTrigger);

			// First request only; later the add and delete handlers rebind.
			if (!IsPostBack)
			{
				GroupGrid.DataSource = PermissionList;
				GroupGrid.DataBind();
			}

			GroupGrid.ClientSettings.ClientEvents.OnGridCreated = "OnGroupGridCreated";

            // Caps the table at the window width minus 140 pixels and sets the first column to the
            // table width minus 365, with its labels 15 less. With a 1000-pixel window and a
            // 950-pixel table that gives 860, 495 and 480. A selected row whose bottom plus 20
            // pixels passes the visible area is scrolled down to. A selected row above the visible
            // area is scrolled to the top.
            var script = "function OnGroupGridCreated(sender, eventArgs) {" +
					@"var table = $("".rgMasterTable"");
                    var firstTDs = $("".rgRow td:first-child, .rgAltRow td:first-child"");

                    var windowWidth = $(window).width();
                    var tableWidth = $(table).width();

                    if (windowWidth - 140 < tableWidth)
                    {
                        tableWidth = windowWidth - 140;
                        $(table).width(tableWidth);
                    }       
                        
                    var width = tableWidth - 365;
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
                }";
			ScriptManager.RegisterClientScriptBlock(this, GetType(), "GroupGridCreated", script, true);
			// Also exposes the grid on the client under the name GroupGrid.
			ScriptManager.GetCurrent(this.Page).RegisterControlOnClient("GroupGrid", GroupGrid);
		}

		protected void GroupSearchTextBox_GroupFound(object sender, ObsGroupPickerGroupFoundEventArgs e)
		{
			var permissions = PermissionList;
			// The group's path becomes the description shown in the path column.
			permissions.Add(new EntitySelectedForPermission { Id = e.Id.ToString(), Name = e.Name , Description = e.Path, Type = "Group" });
			GroupSearchTextBox.ClearSearchBox();
			LastAddOrModifiedGroupId = e.Id.ToString();
			GroupGrid.DataSource = permissions;
			GroupGrid.Rebind();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// On the first request view state gets a fresh empty set, so OnPreRender binds an
			// empty grid.
			if (!IsPostBack)
			{
				ViewState.Set("Permissions", new SortedSet<EntitySelectedForPermission>());
			}
		}		
	}
}
