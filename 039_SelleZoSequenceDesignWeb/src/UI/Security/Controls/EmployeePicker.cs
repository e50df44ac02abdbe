/*
 * Lets a user build a list of employees, picked through an OBS user search box, and shows them in
 * a grid with a delete button per row. The list is a sorted set kept in view state. The UserFound
 * handler adds to it, the delete command removes from it, and each change rebinds the grid from
 * the set. The last added user's row is drawn selected, and a client script run on grid creation
 * sizes the grid and scrolls that row into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Obs;

namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public class EmployeePicker : SequenceUserControl
    {
        protected ObsUserPicker UserSearchTextBox;
        protected UpdatePanel updatePanel;
        protected Grid UserGrid;

        /// <summary>
        /// Created on first use and stored in view state; the handlers change the returned set in
        /// place without storing it again. Order and duplicate detection follow the comparison of
        /// EntitySelectedForPermission, so adding an entry the set treats as equal leaves it
        /// unchanged.
        /// </summary>
        internal SortedSet<EntitySelectedForPermission> PermissionList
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

        /// <summary>
        /// Id of the most recently added user, used only to choose the row selected during binding.
        /// </summary>
        private string LastAddOrModifiedUserId
        {
            get => ViewState.Get<string>("LastAddOrModifiedUserId");
            set => ViewState.Set("LastAddOrModifiedUserId", value);
        }

        protected void UserGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                var user = (EntitySelectedForPermission)e.Item.DataItem;

                var nameLabel = e.Item.FindControl<Label>("NameLabel");
                var emailLabel = e.Item.FindControl<Label>("EmailLabel");
                var deleteImageButton = e.Item.FindControl<System.Web.UI.WebControls.ImageButton>("DeleteImageButton");

                nameLabel.Text = user.Name;
                nameLabel.ToolTip = user.Name;
                emailLabel.Text = user.Description;
                emailLabel.ToolTip = user.Description;
                // The click first selects this row on the client, then asks for confirmation; a
                // false result from confirm cancels the delete postback.
                deleteImageButton.Attributes["onclick"] = string.Format("SelectRow('{0}', {1}); return confirm('Are you sure you want to delete this user?');", UserGrid.ClientID, e.Item.ItemIndex);
                if (LastAddOrModifiedUserId == user.Id)
                {
                    e.Item.Selected = true;
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Makes the search box's UserFound event an asynchronous trigger, so picking a user
            // refreshes only the update panel.
            var postBackTrigger = new System.Web.UI.AsyncPostBackTrigger();
            postBackTrigger.ControlID = UserSearchTextBox.ID;
            postBackTrigger.EventName = "UserFound";
            this.updatePanel.Triggers.Add(postBackTrigger);

            // Bound here only on the first request; on postbacks the add and delete handlers
            // rebind the grid.
            if (!IsPostBack)
            {
                UserGrid.DataSource = PermissionList;
                UserGrid.DataBind();
            }

            UserGrid.ClientSettings.ClientEvents.OnGridCreated = "OnUserGridCreated";

            // Caps the table at the window width minus 140 pixels and gives the first column the
            // table width minus 50, with its labels 15 less. For example, a 1000-pixel window and
            // a 950-pixel table give 860, 810 and 795. If the first selected row's bottom plus 20
            // pixels passes the visible area, the area scrolls down. If the row starts above the
            // visible area, the area scrolls so the row is at the top.
            var script = "function OnUserGridCreated(sender, eventArgs) {" +
                    @"var table = $("".rgMasterTable"");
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
                }";
            ScriptManager.RegisterClientScriptBlock(this, GetType(), "UserGridCreated", script, true);
        }

        protected void UserSearchTextBox_UserFound(object sender, ObsUserPickerUserFoundEventArgs e)
        {
            var permissions = PermissionList;
            // The email becomes the description shown in the email column; marking the id as last
            // added makes the rebind draw this row selected.
            permissions.Add(new EntitySelectedForPermission { Id = e.Id.ToString(), Name = e.Name, Description = e.Email, Type = "User" });
            LastAddOrModifiedUserId = e.Id.ToString();
            UserGrid.DataSource = permissions;
            UserGrid.Rebind();

            UserSearchTextBox.ClearSearchBox();
        }

        protected void UserGrid_DeleteCommand(object sender, GridCommandEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {

                var editedItem = (GridDataItem)e.Item;

                var permissions = PermissionList;
                // The row index serves as a position in the set because the grid is bound to the
                // set in its enumeration order; the third row removes the set's third element.
                permissions.Remove(permissions.ElementAt(e.Item.ItemIndex));
                UserGrid.DataSource = permissions;
                UserGrid.Rebind();
            }
        }
    }
}
