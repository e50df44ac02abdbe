/*
 * Adds workflow permissions to a group, or edits or deletes one of them. The mode follows the
 * permissionId request value. When it is missing or not a valid Guid, the page is in add mode and
 * lists active workflows to move into a selected list. Otherwise it loads that permission, but
 * only if it is one of the group's own permissions. Saving creates one permission per selected
 * workflow in add mode. In edit mode it deletes the permission when access is None or replaces it
 * otherwise, then sends the browser to GroupWorkflowPermission.aspx for the group.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Rad;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Addins.Official.Controls.WorkflowsPermissions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    public class EditGroupPermissions : ObsGroupSecuredPage
    {
        #region Overrides
        protected override void OnPreInit(EventArgs e)
        {
            // The group is loaded before base.OnPreInit; InitializePermissionViolationMessage
            // reads its DisplayName.
            int groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Control texts and values are set only on the first request, so on postbacks the
            // user's edits are kept.
            if (IsPostBack == false)
            {
                AccessTypeLabel.Text = Resources.RsFieldLabels.PermissionAccess;
                PublicCheckBox.Text = Resources.RsFieldLabels.Public;
                CascadeLabel.Text = Resources.RsFieldLabels.Cascade;
                PropegateToSubGroupsCheckBox.Text = Resources.RsFieldLabels.PropagateToSubGroups;
                btnClose.Value = Resources.RsButtons.Cancel;

                ObsMaster master = (ObsMaster)Master;

                if (IsNew == true)
                {
                    master.PageTitle = Resources.RsFieldLabels.AddWorkflowPermissions;

                    SaveButton.Text = Resources.RsButtons.Save;
                    WorkflowsLabel.Text = Resources.RsText.Workflows;

                    PageDescriptionLiteral.Text = Resources.RsFieldLabels.AddWorkflowPermissionsPageDescription;

                    AvailableWorkflowsListBox.Header.FindControl<Label>("AvailableWorkflowLabel").Text = Resources.RsFieldLabels.AvailableWorkflows;
                    SelectedWorkflowsListBox.Header.FindControl<Label>("SelectedWorkflowsLabel").Text = Resources.RsFieldLabels.SelectedWorkflows;
                    // In add mode cascade starts disabled; PublicCheckBoxCheckedChanged enables it
                    // once Public is checked.
                    CascadeComboBox.Enabled = false;

                    // For right-to-left users the transfer buttons move to the left side of the
                    // available list.
                    if (CurrentUser.CurrentUserInfo.Ltr == false)
                    {
                        AvailableWorkflowsListBox.ButtonSettings.Position = ListBoxButtonPosition.Left;
                    }

                    // Only active workflows are offered, sorted by name. Each item holds the
                    // workflow Guid as its value for SaveButtonClick to parse.
                    foreach (Workflow workflow in DefinitionService.Workflows.Where(w => w.IsActive).OrderBy(w => w.Name))
                    {
                        AvailableWorkflowsListBox.Items.Add(new RadListBoxItem(workflow.Name, workflow.Id.ToString()));
                    }
                }
                else
                {
                    Workflow workflow = DefinitionService.GetWorkflow(Permission.WorkflowElementId);

                    master.PageTitle = String.Format(Resources.RsFieldLabels.EditWorkflowPermission, AntiXss.HtmlEncode(workflow.Name));

                    SelectWorkflowsPlaceHolder.Visible = false;

                    // The stored cascade type is shown only for public permissions; otherwise the
                    // cascade combo is disabled, matching PublicCheckBoxCheckedChanged.
                    if (Permission.PublicMode == true)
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
            // Set on every request, unlike the texts above.
            AvailableWorkflowsListBox.Localization.ToRight = Resources.RsButtons.Add;
            AvailableWorkflowsListBox.Localization.ToLeft = Resources.RsButtons.Remove;
        }

        protected override void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = string.Format("You don't have sufficient permissions to edit workflow permissions for the '{0}' department.", group.DisplayName);
        }
        #endregion

        #region Members
        private Permission permission;

        protected Literal PageDescriptionLiteral;
        protected PlaceHolder SelectWorkflowsPlaceHolder;
        protected Label WorkflowsLabel;
        protected UpdatePanel SelectWorkflowUpdatePanel;
        protected RadListBox AvailableWorkflowsListBox;
        protected RadListBox SelectedWorkflowsListBox;
        protected Label AccessTypeLabel;
        protected RadComboBox AccessTypeComboBox;
        protected CheckBox PublicCheckBox;
        protected Label CascadeLabel;
        protected RadComboBox CascadeComboBox;
        protected CheckBox PropegateToSubGroupsCheckBox;
        protected RadButton SaveButton;
        protected HtmlInputButton btnClose;
        #endregion

        #region Event Handlers
        protected void SaveButtonClick(object sender, EventArgs e)
        {
            if (Page.IsValid == true)
            {
                // Both combo values are parsed with Enum.Parse, so each item value must be a
                // member name or number of ActivityPermissionAccess or CascadeType.
                ActivityPermissionAccess accessType = (ActivityPermissionAccess)Enum.Parse(typeof(ActivityPermissionAccess), AccessTypeComboBox.SelectedValue);
                CascadeType cascadeType = (CascadeType)Enum.Parse(typeof(CascadeType), CascadeComboBox.SelectedValue);

                if (IsNew == true)
                {
                    // Each selected workflow gets its own Permission with the same access,
                    // cascade, public and sub-group settings. With nothing selected, no permission
                    // is added but the page still navigates away.
                    foreach (RadListBoxItem item in SelectedWorkflowsListBox.Items.ToList())
                    {
                        Guid workflowId = new Guid(item.Value);

                        Permission permission = new Permission(workflowId, 0, GroupId, accessType, Guid.Empty, ProcessRole.Requestor, PropegateToSubGroupsCheckBox.Checked, cascadeType, PublicCheckBox.Checked);
                        AuthorizationService.AddWorkflowPermission(permission);
                    }
                }
                else
                {
                    // Null means the permission was not found or belongs to another group; the
                    // save is dropped without navigating.
                    if (Permission == null)
                    {
                        return;
                    }

                    // Choosing None in edit mode deletes the permission instead of storing an
                    // access level of None.
                    if (accessType == ActivityPermissionAccess.None)
                    {
                        WorkflowElementHelper.AuthorizationService2.DeleteWorkflowPermission(PermissionId);
                    }
                    else
                    {
                        // The replacement keeps the permission's id and workflow and takes every
                        // other setting from the form.
                        Permission permission = new Permission(PermissionId, Permission.WorkflowElementId, 0, GroupId, accessType, Guid.Empty, ProcessRole.Requestor, PropegateToSubGroupsCheckBox.Checked, cascadeType, PublicCheckBox.Checked);
                        WorkflowElementHelper.AuthorizationService.UpdateWorkflowPermission(permission);
                    }
                }
                // GroupId is an int and is formatted straight into the script. iframeLoading is
                // called on the top window before this frame navigates.
                ScriptManager.RegisterStartupScript(this, GetType(), "navigateToPermissions", String.Format("window.top.iframeLoading();window.location.href = 'GroupWorkflowPermission.aspx?GroupId={0}';", GroupId), true);
            }
        }

        protected void PublicCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            CascadeComboBox.Enabled = PublicCheckBox.Checked;
        }
        #endregion

        #region Private Properties
        private Permission Permission
        {
            get
            {
                // Loads at most once per request and caches the result in the permission field. A
                // non-empty PermissionId means the request value already parsed, so parsing it
                // again here succeeds.
                if (PermissionId != Guid.Empty && permission == null)
                {
                    Guid permissionId = new Guid(Request["permissionId"]);

                    // Only a permission listed for this group is loaded. For GroupId 5, an id
                    // missing from group 5's permission list leaves the property null, which
                    // blocks editing another group's permission through this page.
                    if (BelongsToGroup(permissionId))
                    {
                        permission = WorkflowElementHelper.AuthorizationService2.GetWorkflowPermission(permissionId);
                    }
                }

                return permission;
            }
        }

        private bool BelongsToGroup(Guid permissionId)
        {
            return AuthorizationService.GetGroupPermissions(GroupId).Any(p => p.Id == permissionId);
        }

        private Guid PermissionId
        {
            get
            {
                Guid id;
                // A missing value and a malformed one both give Guid.Empty, which IsNew treats as
                // add mode.
                if (Request["permissionId"] != null)
                {
                    try
                    {
                        id = new Guid(Request["permissionId"]);
                    }
                    catch
                    {
                        id = Guid.Empty;
                    }
                }
                else
                {
                    return Guid.Empty;
                }

                return id;
            }
        }

        private bool IsNew
        {
            get
            {
                return PermissionId == Guid.Empty;
            }
        }

        private int GroupId
        {
            get
            {
                // Parsed from the request on each access, not cached.
                return GetGroupId(Request["GroupId"]);
            }
        }
        #endregion
    }
}
