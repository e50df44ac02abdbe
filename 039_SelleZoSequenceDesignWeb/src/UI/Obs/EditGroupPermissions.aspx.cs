/*
 * Adds workflow permissions to a department group, or edits one existing permission. A
 * permissionId request value that parses as a GUID selects edit mode; a missing or malformed one
 * gives Guid.Empty and new mode. In new mode the page lists the active workflows by name, and
 * saving creates one permission for each workflow the user moved to the selected list. In edit
 * mode it loads the stored permission, hides the workflow picker and prefills the access, public,
 * cascade and propagate controls. After saving, the frame goes back to
 * GroupWorkflowPermission.aspx for the same group.
 */
#region Using Directives

using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;
using ListBox = SelleZo.Rad.Web.UI.RadListBox;
using ComboBox = SelleZo.Rad.Web.UI.RadComboBox;
using ListBoxItem = SelleZo.Rad.Web.UI.RadListBoxItem;
using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public class EditGroupPermissions : ObsGroupSecuredPage
    {
        protected Literal PageDescriptionLiteral;
        protected PlaceHolder SelectWorkflowsPlaceHolder;
        protected Label WorkflowsLabel;
        protected UpdatePanel SelectWorkflowUpdatePanel;
        protected ListBox AvailableWorkflowsListBox;
        protected ListBox SelectedWorkflowsListBox;
        protected Label AccessTypeLabel;
        protected ComboBox AccessTypeComboBox;
        protected CheckBox PublicCheckBox;
        protected Label CascadeLabel;
        protected ComboBox CascadeComboBox;
        protected CheckBox PropegateToSubGroupsCheckBox;
        protected SelleZo.Rad.Web.UI.RadButton SaveButton;
        protected HtmlInputButton btnClose;

        #region Properties

        private Permission _permission;

        /// <summary>
        /// The permission is loaded lazily and cached in _permission for the rest of the request.
        /// It stays null in new mode, so only edit-mode code may read it. The query value is parsed
        /// again here, and this cannot fail because PermissionId has already returned a non-empty
        /// GUID from it.
        /// </summary>
        private Permission Permission
        {
            get
            {
                if (PermissionId != Guid.Empty && _permission == null)
                {
                    Guid permissionId = new Guid(Request["permissionId"]);
                    _permission = WorkflowElementHelper.AuthorizationService2.GetWorkflowPermission(permissionId);
                }
                return _permission;
            }
        }

        /// <summary>
        /// Parsed on every access. A missing value and one the Guid constructor rejects both come
        /// back as Guid.Empty, so IsNew treats a bad id as a new permission.
        /// </summary>
        private Guid PermissionId
        {
            get
            {
                if (Request["permissionId"] != null)
                {
                    try
                    {
                        return new Guid(Request["permissionId"]);
                    }
                    catch
                    {
                        return Guid.Empty;
                    }
                }
                return Guid.Empty;
            }
        }

        private bool IsNew
        {
            get { return PermissionId == Guid.Empty; }
        }

        /// <summary>
        /// Read again from the request on every access, unlike the group field, which is set once
        /// in OnPreInit.
        /// </summary>
        private int GroupId
        {
            get
            {
                return GetGroupId(Request["GroupId"]);
            }
        }

        #endregion

        #region Overrides

        protected override void OnPreInit(EventArgs e)
        {
            // The group is loaded before the base pre-init, so the inherited field is set for that
            // step and for GetPermissionViolationMessage.
            var groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Texts and initial values are set on the first request only. On postbacks the
            // controls keep them through view state, so the user's changes are not overwritten.
            if (!Page.IsPostBack)
            {
                AccessTypeLabel.Text = Resources.RsFieldLabels.PermissionAccess;
                PublicCheckBox.Text = Resources.RsFieldLabels.Public;
                CascadeLabel.Text = Resources.RsFieldLabels.Cascade;
                PropegateToSubGroupsCheckBox.Text = Resources.RsFieldLabels.PropagateToSubGroups;
                btnClose.Value = Resources.RsButtons.Cancel;

                ObsMaster theMaster = (ObsMaster) Master;

                if (IsNew)
                {
                    theMaster.PageTitle = Resources.RsFieldLabels.AddWorkflowPermissions;
                    SaveButton.Text = Resources.RsButtons.Save;
                    WorkflowsLabel.Text = Resources.RsText.Workflows;
                    PageDescriptionLiteral.Text = Resources.RsFieldLabels.AddWorkflowPermissionsPageDescription;
                    AvailableWorkflowsListBox.Header.FindControl<Label>("AvailableWorkflowLabel").Text = Resources.RsFieldLabels.AvailableWorkflows;
                    SelectedWorkflowsListBox.Header.FindControl<Label>("SelectedWorkflowsLabel").Text = Resources.RsFieldLabels.SelectedWorkflows;
                    // Cascade starts disabled because the public box starts unchecked;
                    // PublicCheckBoxCheckedChanged enables it.
                    CascadeComboBox.Enabled = false;
                    
                    // For right-to-left users, the transfer buttons move to the left side of the
                    // available list.
                    if (!CurrentUser.CurrentUserInfo.Ltr)
                    {
                        AvailableWorkflowsListBox.ButtonSettings.Position = SelleZo.Rad.Web.UI.ListBoxButtonPosition.Left;
                    }

                    // Only active workflows are offered, sorted by name. Each item carries the
                    // workflow id as its value, and SaveButtonClick parses it back into a Guid.
                    foreach (var workflow in DefinitionService.Workflows.Where(w => w.IsActive).OrderBy(w => w.Name))
                    {
                        AvailableWorkflowsListBox.Items.Add(new ListBoxItem(workflow.Name, workflow.Id.ToString()));
                    }
                }
                else
                {
                    var workflow = DefinitionService.GetWorkflow(Permission.WorkflowElementId);
                    theMaster.PageTitle = string.Format(Resources.RsFieldLabels.EditWorkflowPermission, workflow.Name);
                    SelectWorkflowsPlaceHolder.Visible = false;

                    // In public mode the check box is set to true and the stored cascade type is
                    // selected by its enum name. Otherwise the cascade combo stays disabled.
                    if (Permission.PublicMode)
                    {
                        PublicCheckBox.Checked = Permission.PublicMode;
                        CascadeComboBox.SelectedValue = Permission.CascadeType.ToString();
                    }
                    else
                    {
                        CascadeComboBox.Enabled = false;
                    }

                    AccessTypeComboBox.SelectedValue = Permission.PermissionAccess.ToString();
                    PropegateToSubGroupsCheckBox.Checked = Permission.IsEntireOrganization;
                    SaveButton.Text = Resources.RsButtons.Update;
                }
            }

            // These captions are set on every request, outside the first-request block.
            AvailableWorkflowsListBox.Localization.ToRight = Resources.RsButtons.Add;
            AvailableWorkflowsListBox.Localization.ToLeft = Resources.RsButtons.Remove;
        }

        #endregion

        protected override string GetPermissionViolationMessage()
        {
            return string.Format("You don't have sufficient permissions to edit workflow permissions for the '{0}' department.", group.DisplayName);
        }

        #region Events

        protected void SaveButtonClick(object sender, EventArgs e)
        {
            if(Page.IsValid)
            {
                // Both combos post enum member names. Enum.Parse turns them back into values and
                // throws if a value names no member.
                ActivityPermissionAccess pAccess = (ActivityPermissionAccess) Enum.Parse( typeof(ActivityPermissionAccess), AccessTypeComboBox.SelectedValue);
                CascadeType pCascade = (CascadeType) Enum.Parse( typeof(CascadeType), CascadeComboBox.SelectedValue);

                if (IsNew)
                {
                    foreach (var item in SelectedWorkflowsListBox.Items.ToList()) //To List in order to avoid 'Collection was modified; enumeration operation may not execute.'
                    {
                        // One permission is created per selected item. It uses the item's value as
                        // the workflow id, and the same access, cascade, propagate and public
                        // settings apply to every item.
                        var newPermission = new Permission(new Guid(item.Value), 0, GroupId, pAccess, Guid.Empty, 0, PropegateToSubGroupsCheckBox.Checked, pCascade, PublicCheckBox.Checked);
                        AuthorizationService.AddWorkflowPermission(newPermission);
                    }
                }
                else
                {
                    // In edit mode, choosing the Undefined access level deletes the permission
                    // instead of updating it.
                    if (pAccess == ActivityPermissionAccess.Undefined)
                        WorkflowElementHelper.AuthorizationService2.DeleteWorkflowPermission(PermissionId);
                    else
                    {
                        // The rebuilt permission keeps the existing id and workflow element id and
                        // takes every other setting from the form.
                        Permission permission = new Permission(PermissionId, Permission.WorkflowElementId, 0, GroupId, pAccess, Guid.Empty, 0, PropegateToSubGroupsCheckBox.Checked, pCascade, PublicCheckBox.Checked);
                        WorkflowElementHelper.AuthorizationService.UpdateWorkflowPermission(permission);
                    }
                }
                // This runs after either branch. The top window shows its loading indicator and
                // this frame navigates to the group's permission list.
                ScriptManager.RegisterStartupScript(Page, GetType(), "navigateToPermissions", string.Format("window.top.iframeLoading();window.location.href = 'GroupWorkflowPermission.aspx?GroupId={0}';", GroupId), true);
            }
        }

        protected void PublicCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // Cascade can be edited only while the permission is public, which matches the initial
            // state set in OnPreRender.
            CascadeComboBox.Enabled = PublicCheckBox.Checked;
        }

        #endregion
    }
}
