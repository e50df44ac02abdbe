/*
 * Lets a user choose process roles of a workflow by moving them from a source list box to a
 * destination list box. RefreshProcessRoles builds the source from the assigned Workflow's
 * activities. Adding, removing or transferring items edits a list kept in view state, then rebinds
 * the destination from it, so destination positions match list positions. Both adding paths reject
 * an item whose value and text already appear in the destination, compared ignoring case.
 */
using SelleZo.Rad.Web.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Act = SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public class ProcessRolePicker : SequenceUserControl
    {
        private Workflow workflow;
        protected HtmlGenericControl EmployeePickerDiv;
        protected HtmlGenericControl headerText;
        protected System.Web.UI.WebControls.Label SearchText;
        protected RadListBox SourceRadListBox;
        protected HtmlGenericControl groupButtonSettings;
        protected System.Web.UI.WebControls.Button AddGroupButton;
        protected System.Web.UI.WebControls.Button RemoveGroupButton;
        protected System.Web.UI.WebControls.Label SelectedWorkflowsLabel;
        protected RadListBox DestinationRadListBox;

        /// <summary>
        /// Falls back to a new Workflow when none is assigned and keeps it for later reads.
        /// </summary>
        public Workflow Workflow
        {
            get
            {
                if (workflow == null)
                {
                    workflow = new Workflow();
                }
                return workflow;
            }
            set
            {
                workflow = value;
            }
        }

        /// <summary>
        /// Created on first use and kept in view state; the handlers edit the returned list in
        /// place and use destination list box indexes as positions in it.
        /// </summary>
        public List<EntitySelectedForPermission> PermissionList
        {
            get
            {
                var permissions = ViewState.Get<List<EntitySelectedForPermission>>("Permissions");
                if (permissions == null)
                {
                    permissions = new List<EntitySelectedForPermission>();
                    ViewState.Set("Permissions", permissions);
                }
                return permissions;
            }
        }


        public void RefreshProcessRoles()
        {

            // Every activity except start and end events yields a Creator role, sorted by name.
            // Message activities then add Recipients roles, sorted among themselves and appended
            // after all Creator roles. A message activity named Approve gives both "Approve -
            // Creator" and "Approve - Recipients" with the same Id, so duplicate checks compare
            // text as well as value.
            var roles = new
             List<EntitySelectedForPermission>(
                   Workflow.Activities
                   .Select(act => act)
                   .Where(act => !(act is Act.StartEventActivity) && !(act is Act.EndEventActivity))
                   .Select(actvty =>
                         new EntitySelectedForPermission()
                         {
                             Name = actvty.Name.ToString() + " - Creator",
                             Id = actvty.Id.ToString(),
                             Type = "ProcessRole"
                         })
                   .OrderBy(actvty => actvty.Name)
                   .ToList<EntitySelectedForPermission>());

            roles.AddRange(
                   Workflow.Activities
                   .Select(act => act)
                   .Where(act => act is Act.IMessageActivity)
                   .Select(actvty =>
                         new EntitySelectedForPermission()
                         {
                             Id = actvty.Id.ToString(),
                             Name = actvty.Name.ToString() + " - Recipients",
                             Type = "ProcessRole"
                         })
                      .OrderBy(actvty => actvty.Name)
                      .ToList<EntitySelectedForPermission>());
            // Only the source is bound here; the destination keeps whatever PermissionList holds.
            SourceRadListBox.DataSource = roles;
            SourceRadListBox.DataBind();
        }


        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
        }


        protected void OnSourceRadListBoxTransferring(object sender, RadListBoxTransferringEventArgs e)
        {
            // The list box's own move is always cancelled and the destination is rebuilt from
            // PermissionList instead; only the first transferred item is handled.
            e.Cancel = true;
            // A destination other than the raising list box means an add. Otherwise the first
            // item's index is removed from PermissionList, which relies on the destination being
            // bound in list order.
            if (e.DestinationListBox.ID != ((RadListBox)sender).ID)
            {
                var existingItems = DestinationRadListBox.Items.ToList().Select(i => new EntitySelectedForPermission() { Name = i.Text, Id = i.Value }).ToList();
                if (existingItems.Count > 0 && existingItems.FirstOrDefault(i => i.Id.Equals(e.Items[0].Value, StringComparison.OrdinalIgnoreCase) && i.Name.Equals(e.Items[0].Text, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    // Item has already exist.
                    return;
                }                
                PermissionList.Add(new EntitySelectedForPermission
                {
                    Id = e.Items[0].Value,
                    Name = e.Items[0].Text,
                    Description = e.Items[0].Text,
                    Type = "ProcessRole"
                });
            }
            else
            {
                PermissionList.RemoveAt(e.Items[0].Index);
            }
            DestinationRadListBox.DataSource = PermissionList;
            DestinationRadListBox.DataBind();

        }

        protected void OnAddItem(object sender, EventArgs e)
        {
            // -1 means nothing is selected in the source.
            if (SourceRadListBox.SelectedIndex == -1)
            {
                return;
            }
            //Duplicates are not allowed
            var existingItems = DestinationRadListBox.Items.ToList().Select(i => new EntitySelectedForPermission() { Name = i.Text, Id = i.Value }).ToList();


            if (existingItems.Count > 0 && existingItems.FirstOrDefault(i => i.Id.Equals(SourceRadListBox.SelectedItem.Value, StringComparison.OrdinalIgnoreCase) && i.Name.Equals(SourceRadListBox.SelectedItem.Text, StringComparison.OrdinalIgnoreCase)) != null)
            {
                // Item has already exist.
                return;
            }

            // Description repeats the item text, as in the transfer path.
            PermissionList.Add(new EntitySelectedForPermission
            {
                Id = SourceRadListBox.SelectedItem.Value,
                Name = SourceRadListBox.SelectedItem.Text,
                Description = SourceRadListBox.SelectedItem.Text,
                Type = "ProcessRole"
            });
            DestinationRadListBox.DataSource = PermissionList;
            DestinationRadListBox.DataBind();
        }

        protected void OnRemoveItem(object sender, EventArgs e)
        {
            if (DestinationRadListBox.SelectedIndex == -1)
            {
                return;
            }
            // The destination's selected index is a valid PermissionList position because the
            // destination is bound only from that list here.
            PermissionList.RemoveAt(DestinationRadListBox.SelectedIndex);
            DestinationRadListBox.DataSource = PermissionList;
            DestinationRadListBox.DataBind();
        }
    }
}
