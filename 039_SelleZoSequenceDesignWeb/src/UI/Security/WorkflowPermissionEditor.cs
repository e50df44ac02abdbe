/*
 * Adds workflow permissions for users, groups or process roles, or edits one existing permission,
 * depending on the query string. EntityType chooses which picker control OnInit loads into the
 * selector window, and a non-empty permissionId with a matching permission switches OnPreRender
 * into edit mode. The selection flows from the picker into PermissionList in view state through
 * CopySelectedItemsToTextArea. That method also renders the chosen names and calls client script
 * to fill the panel and close the window. OnApplyAndAddNext then either updates the existing
 * permission or writes one permission record per selected entity. Each record shares the access
 * level and group options read from the form. Unless a save failed, it redirects to
 * WorkflowPermissions.aspx with the same query string.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;

using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Common.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Configuration;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.SystemTables.WebControls;
using SelleZo.Sequence.Design.Web.UI.Dialogs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Web;

using SelleZo.Rad.Web.UI;
using System.ComponentModel.Design.Serialization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Management.Monitor;
using SelleZo.Sequence.Management.Monitor.Design;
using SelleZo.Sequence.Management.Monitor.Providers;
using SelleZo.Sequence.Resolution.Runtime;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Design.Web.UI.Security.Controls;
using SelleZo.Sequence.Design.Web.UI.WebControls.Validators;
using System.Web.UI.Design;
#endregion

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class WorkflowPermissionEditor : BaseOrganizationBasedWorkflowPermissionsPage
	{
        /// <summary>
        /// Set in OnInit from EntityType; it stays null for any value other than User, Group or
        /// ProcessRole, and then no picker is added.
        /// </summary>
        private Control pickerControl;

        /// <summary>
        /// An instance field, so it starts false on every request; AddWorkflowPermissionRecordToDB
        /// sets it when a save throws, and it blocks the redirect afterwards.
        /// </summary>
        private bool permissionSaveFailed;

        protected WizardForm WizardForm;

        protected WizardTemplatedPage AssignPermissionsPage;

        protected UpdateProgress UpdateProgress;

        /// <summary>
        /// Stored under the view-state key "Permissions" and filled by CopySelectedItemsToTextArea
        /// on one postback, then read by the validator and OnApplyAndAddNext on a later one; it is
        /// null until a selection has been copied.
        /// </summary>
        private IEnumerable<EntitySelectedForPermission> PermissionList
        {
            get { return ViewState.Get<IEnumerable<EntitySelectedForPermission>>("Permissions"); }
            set { ViewState.Set<IEnumerable<EntitySelectedForPermission>>("Permissions", value); }
        }

        /// <summary>
        /// Compared case-sensitively against "User", "Group" and "ProcessRole" throughout the page.
        /// </summary>
        public string EntityType
        {
            get { return Request.QueryString["EntityType"]; }
        }

        public string EntityName
        {
            get { return Request.QueryString["Name"]; }
        }

        public Guid PermissionId
        {
            // A missing or empty value yields Guid.Empty, which means add mode; a non-empty value
            // that is not a GUID makes the Guid constructor throw FormatException.
            get { return !String.IsNullOrEmpty(Request.QueryString["permissionId"]) ? new Guid(Request.QueryString["permissionId"]) : Guid.Empty; }
        }
        public Permission WorkflowPermission
        {
            // Fetched from the service on every access rather than cached, so OnPreRender,
            // OnApplyAndAddNext and UpdateWorkflowPermissionRecord each read it again.
            get
            {
                return AuthorizationService2.GetWorkflowPermission(PermissionId);
            }
        }

        /// <summary>
        /// Used for adding and updating permissions, while AuthorizationService2 is used to read
        /// one permission by id.
        /// </summary>
        public IAuthorizationService AuthorizationService
        {
            get { return Engine.GetServiceWithCheck<IAuthorizationService>(); }
        }

        public IAuthorizationService2 AuthorizationService2
        {
            get { return Engine.GetServiceWithCheck<IAuthorizationService2>(); }
        }

        /// <summary>
        /// Emits two browser functions. closeEntitySelector finds the RadWindow by client id with
        /// $find and hands it to top.closeDialog. saveAndCloseEntitySelector replaces the panel's
        /// inner HTML with the given markup and then closes the window. The fixed key
        /// "EntitySelectorWindow" means a second registration in the same request is ignored.
        /// </summary>
        private void RegisterClientScript(string selectEntityRadWindow, string selectedEnityItemsArea, string data)
        {
            var sb = new StringBuilder();

            sb.Append("function closeEntitySelector() {");
            sb.AppendFormat("var window = $find('{0}');\n", selectEntityRadWindow);
            sb.Append("top.closeDialog(window);}\n");

            sb.Append("function saveAndCloseEntitySelector(data) {");
            sb.AppendFormat("var panel = document.getElementById('{0}');\n", selectedEnityItemsArea);
            sb.Append("panel.innerHTML = data;\n");
            sb.Append("closeEntitySelector();}\n");

            ScriptManager.RegisterStartupScript(this, typeof (Page), "EntitySelectorWindow", sb.ToString(), true);         
        }

        /// <summary>
        /// The picker is added during Init so it exists before view state and postback data are
        /// loaded; a control added later would lose its selections between requests.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            switch (EntityType)
            {
                case "User":
                    {
                        pickerControl = LoadControl("Controls/EmployeePicker.ascx");
                        pickerControl.ID = "EmployeePickerControl";
                        break;
                    }
                case "Group":
                    {
                        pickerControl = LoadControl("Controls/GroupPicker.ascx");
                        pickerControl.ID = "GroupPickerControl";
                        break;
                    }
                case "ProcessRole":
                    {
                        pickerControl = LoadControl("Controls/ProcessRolePicker.ascx");
                        pickerControl.ID = "ProcessRolePickerControl";
                        break;
                    }
            }

            if (pickerControl != null)
            {
                // Walks from the first wizard page to the RadWindow, then to the window's first
                // child, the inner wizard form and its first page. The picker's ID must match the
                // names that CopySelectedItemsToTextArea and OnPreRender search for there.
                var radWindowWizardForm = WizardForm.WizardPages[0].FindControl<RadWindow>("SelectEntityRadWindow");
                var radWindowWizardPage = radWindowWizardForm.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0];

                radWindowWizardPage.Title = GetWizardPageTitle();
                var systemRadWindow = radWindowWizardPage.FindControl<PlaceHolder>("RadWindowWizardPlaceHolder");
                systemRadWindow.Controls.Add(pickerControl);
            }
        }

        /// <summary>
        /// Returns an empty title for any unrecognised EntityType.
        /// </summary>
        private string GetWizardPageTitle()
        {
            switch (EntityType)
            {
                case "User":
                    {
                        return "Select Users";
                    }
                case "Group":
                    {
                        return "Select Groups";
                    }
                case "ProcessRole":
                    {
                        return "Select Process Roles";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var permission = WorkflowPermission;
            var publicRadGroup = WizardForm.WizardPages[0].FindControl<HtmlGenericControl>("GroupSettings");
            var permissionAccessDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("PermissionDropDown");
            var wizardTemplatedPage = WizardForm.ActivePage as WizardTemplatedPage;
            var selectEnityRadWindow = WizardForm.WizardPages[0].FindControl<RadWindow>("SelectEntityRadWindow");
            var selectedEnityItemsAreaCustomValidator = WizardForm.WizardPages[0].FindControl<CustomValidator>("SelectedEnityItemsAreaCustomValidator");

            #region Edit Existing Permission

            // Edit mode needs both a non-empty id and a stored permission; if the id is set but
            // nothing is found, the page falls through to add mode.
            if ((PermissionId != Guid.Empty) && (permission != null))
            {
                // Form fields are filled only on the first request so that the user's changes on
                // postback are not overwritten.
                if (!IsPostBack)
                {
                    // The enum is written as its integer text to match the drop-down values; for
                    // example, an access value of 2 selects the item "2".
                    permissionAccessDropDown.TrySetSelectedValue(((int)permission.PermissionAccess).ToString());
                    WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToActivitiesCheckBox").Checked = permission.EntireWorkflow;
                    wizardTemplatedPage.Title = "Edit Permission - " + EntityName;

                    if (EntityType.CompareTo("Group") == 0)
                    {
                        publicRadGroup.Visible = true;

                        var publicCheckBox = WizardForm.WizardPages[0].FindControl<CheckBox>("PublichCheckBox");
                        publicCheckBox.Checked = permission.PublicMode;

                        var cascadeDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown");

                        // Follows the same rule as OnPublichCheckBoxCheckedChanged: when the
                        // permission is not public, cascading is reset to "0" and locked.
                        if (!publicCheckBox.Checked)
                        {
                            cascadeDropDown.TrySetSelectedValue("0");
                            cascadeDropDown.Enabled = false;
                        }
                        else
                        {
                            cascadeDropDown.TrySetSelectedValue(((int)permission.CascadeType).ToString());
                        }

                        WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked = permission.IsEntireOrganization;
                    }
                }

                // The entity of an existing permission is fixed, so the selector window is kept
                // closed in edit mode.
                selectEnityRadWindow.VisibleOnPageLoad = false;
            }

            #endregion

            #region Add Permission

            else
            {
                var selectedEnityItemsArea = WizardForm.WizardPages[0].FindControl<Panel>("SelectedEnityItemsArea");
                var selectedEnityItemsButton = WizardForm.WizardPages[0].FindControl<Button>("SelectedEnityItemsButton");

                var lblAssign = WizardForm.WizardPages[0].FindControl<Label>("Assign");
                var lblAssignInstruction = WizardForm.WizardPages[0].FindControl<Label>("AssignInstruction");

                selectedEnityItemsButton.Visible = true;
                selectedEnityItemsArea.Visible = true;

                switch (EntityType)
                {
                    case "User":
                        {
                            wizardTemplatedPage.Title = "Assign User Permissions";
                            lblAssign.Text = "Users";
                            lblAssignInstruction.Text = "Click inside the text area to add users.";
                            break;
                        }
                    case "Group":
                        {
                            wizardTemplatedPage.Title = "Assign Group Permissions";
                            publicRadGroup.Visible = true;
                            lblAssign.Text = "Groups";
                            lblAssignInstruction.Text = "Click inside the text area to add groups.";
                            break;
                        }
                    case "ProcessRole":
                        {
                            // The process role picker lists roles of the current workflow, so it
                            // is given the workflow and refreshed on every render.
                            var processRolePicker = selectEnityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<ProcessRolePicker>("ProcessRolePickerControl");

                            wizardTemplatedPage.Title = "Assign Process Role Permissions";
                            processRolePicker.Workflow = this.Workflow;
                            processRolePicker.RefreshProcessRoles();
                            lblAssign.Text = "Process Roles";
                            lblAssignInstruction.Text = "Click inside the text area to add process roles.";
                            break;
                        }
                }

                // Clicking the selected-items panel opens the window. The window opens by itself
                // only on the first request, not after postbacks.
                selectEnityRadWindow.OpenerElementID = selectedEnityItemsArea.ClientID;
                selectEnityRadWindow.VisibleOnPageLoad = !IsPostBack;

                UIExtensions.RegisterControlOnClient(this, selectedEnityItemsArea);
                // Both client functions refer to these client ids, so they are registered after
                // the controls are in place.
                RegisterClientScript(selectEnityRadWindow.ClientID, selectedEnityItemsArea.ClientID, "");
            }

            #endregion

            if (!IsPostBack)
            {
                selectedEnityItemsAreaCustomValidator.ErrorMessage = GetErrorMessage();
            }
        }

        /// <summary>
        /// When the public box is cleared, cascading goes back to "0" and is disabled; ticking it
        /// only re-enables the list and keeps the current choice.
        /// </summary>
        protected void OnPublichCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            var cascadeDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown");

            if (!((CheckBox) sender).Checked)
            {
                cascadeDropDown.TrySetSelectedValue("0");
                cascadeDropDown.Enabled = false;
            }
            else
            {
                cascadeDropDown.Enabled = true;
            }
        }

        protected void OnApplyAndAddNext(object sender, EventArgs e)
        {
            #region Local Variables Section

            // On a failed validation nothing is saved and the page stays put.
            if (Page.IsValid)
            {
                #region Local Variables

                // Every record gets all of these values, but only the ones that fit EntityType are
                // filled in; the rest keep their zero, empty or None defaults.
                var userId = 0;
                var organizationId = 0;
                var roleActivityId = Guid.Empty;
                var workflowId = WorkflowId;
                var propagateToActivities = WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToActivitiesCheckBox").Checked;
                var propagateToSubgroups = false;
                var cascadeType = CascadeType.None;
                var publicMode = false;
                var roleActivity = ProcessRole.None;

                // The drop-down value is parsed as an int and cast to the enum, so a non-numeric
                // value throws here.
                var permissionAccess = (ActivityPermissionAccess)
                    int.Parse(WizardForm.WizardPages[0].FindControl<DropDownList>("PermissionDropDown").SelectedValue);

                #endregion

                // An existing permission means edit mode. It is updated and the method returns
                // early, because the update path does its own redirect.
                if (WorkflowPermission != null)
                {
                    if (EntityType.CompareTo("Group") == 0)
                    {
                        publicMode = (WizardForm.WizardPages[0].FindControl<CheckBox>("PublichCheckBox").Checked);
                        // The selected text is parsed to int, narrowed to byte and cast to
                        // CascadeType; for example, "2" becomes CascadeType value 2.
                        cascadeType = (CascadeType) ((byte)int.Parse(WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown").SelectedValue));
                        propagateToSubgroups = WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked;
                    }

                    UpdateWorkflowPermissionRecord(permissionAccess, propagateToSubgroups, cascadeType, publicMode, propagateToActivities);
                    return;
                }

                switch (EntityType)
                {
                    #region User Type

                    case "User":
                        {
                            // The custom validator requires at least one item while the panel is
                            // visible, so each selected user's Id is parsed as an int and gets its
                            // own record.
                            foreach (var entitySelectedForPermission in PermissionList)
                            {
                                userId = Int32.Parse(entitySelectedForPermission.Id);

                                try
                                {
                                    AddWorkflowPermissionRecordToDB(workflowId,
                                        userId,
                                        organizationId,
                                        permissionAccess,
                                        roleActivityId,
                                        roleActivity,
                                        propagateToSubgroups,
                                        cascadeType,
                                        publicMode,
                                        propagateToActivities);
                                }
                                catch (Exception)
                                {
                                }
                            }

                            break;
                        }
                    #endregion

                    #region Groups Type

                    case "Group":
                        {
                            // Group options are read once and applied alike to every selected
                            // group.
                            publicMode = (WizardForm.WizardPages[0].FindControl<CheckBox>("PublichCheckBox").Checked);
                            cascadeType = (CascadeType) ((byte)int.Parse(WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown").SelectedValue));
                            propagateToSubgroups = WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked;
                            foreach (var entitySelectedForPermission in PermissionList)
                            {
                                organizationId = Int32.Parse(entitySelectedForPermission.Id);

                                try
                                {
                                    AddWorkflowPermissionRecordToDB(workflowId,
                                        userId,
                                        organizationId,
                                        permissionAccess,
                                        roleActivityId,
                                        roleActivity,
                                        propagateToSubgroups,
                                        cascadeType,
                                        publicMode,
                                        propagateToActivities);
                                }
                                catch (Exception)
                                {
                                }
                            }

                            break;
                        }

                    #endregion

                    #region Process Role Type

                    case "ProcessRole":
                        {
                            foreach (var entitySelectedForPermission in PermissionList)
                            {
                                // Process role ids are GUIDs. A name containing "Creator"
                                // (case-sensitive) maps to Creator and anything else to Recipient;
                                // for example, "Approver" becomes Recipient.
                                roleActivityId = new Guid(entitySelectedForPermission.Id);
                                roleActivity = (entitySelectedForPermission.Name.Contains("Creator")) ? ProcessRole.Creator : ProcessRole.Recipient;
                                try
                                {
                                    AddWorkflowPermissionRecordToDB(workflowId,
                                        userId,
                                        organizationId,
                                        permissionAccess,
                                        roleActivityId,
                                        roleActivity,
                                        propagateToSubgroups,
                                        cascadeType,
                                        publicMode,
                                        propagateToActivities);
                                }
                                catch (Exception)
                                {
                                }
                            }

                            break;
                        }

                        #endregion
                }

                // The list page opens only when every selected entity was saved.
                if (!permissionSaveFailed)
                {
                    ReturnToPreviousePage(null, null);
                }
            }
            #endregion
        }

        /// <summary>
        /// propagateToSubgroups from the caller arrives as isEntireOrganization. A failed add is
        /// not rethrown: it sets the flag and queues an alert, and the caller's loop goes on with
        /// the next entity.
        /// </summary>
        protected void AddWorkflowPermissionRecordToDB(Guid workflowId, int userId,
            int organizationId, ActivityPermissionAccess permissionAccess, Guid roleActivityId,
            ProcessRole activityRole, bool isEntireOrganization, CascadeType cascadeType,
            bool publicMode, bool entireWorkflow)
        {
            var permission = new Permission(workflowId, userId, organizationId,
            permissionAccess, roleActivityId, activityRole, isEntireOrganization,
            cascadeType, publicMode, entireWorkflow);

            try
            {
                AuthorizationService.AddWorkflowPermission(permission);
            }
            catch (Exception)
            {
                permissionSaveFailed = true;
                ShowSaveError("One or more permissions could not be saved.");
            }
        }

        private void ShowSaveError(string message)
        {
            // Because the script key is fixed, several failures in one request produce a single
            // alert.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "PermissionSaveError", String.Format("alert('{0}');", message), true);
        }

        protected void ReturnToPreviousePage(object sender, EventArgs e)
        {
            // Keeps the current query string, so WorkflowId carries over to the list page. Passing
            // false lets the request finish instead of ending the response at once.
            Response.Redirect(String.Format("WorkflowPermissions.aspx{0}", Request.Url.Query), false);
        }

        protected void UpdateWorkflowPermissionRecord(ActivityPermissionAccess permissionAccess, bool isEntireOrganization, CascadeType cascadeType,
                                                    bool publicMode, bool entireWorkflow)
        {

            // Only these five fields change; the user, organization and role ids of the stored
            // permission stay as they were.
            var permission = WorkflowPermission;

            {
                permission.PermissionAccess = permissionAccess;
                permission.IsEntireOrganization = isEntireOrganization;
                permission.CascadeType = cascadeType;
                permission.PublicMode = publicMode;
                permission.EntireWorkflow = entireWorkflow;

                try
                {
                    AuthorizationService.UpdateWorkflowPermission(permission);
                    // The redirect runs only after the update succeeds; on failure the page stays
                    // and shows an alert.
                    Response.Redirect(String.Format("WorkflowPermissions.aspx{0}", Request.Url.Query), false);
                }
                catch (Exception)
                {
                    ShowSaveError("The permission could not be updated.");
                }
            }
        }

        /// <summary>
        /// Copies the picker's selection for the current EntityType into PermissionList. The user
        /// and group pickers are checked for null before use.
        /// </summary>
        public void CopySelectedItemsToTextArea(object sender, EventArgs e)
        {
            var selectEnityRadWindow = WizardForm.WizardPages[0].FindControl<RadWindow>("SelectEntityRadWindow");

            var employeePicker = selectEnityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<EmployeePicker>("EmployeePickerControl");
            var groupPicker = selectEnityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<GroupPicker>("GroupPickerControl");
            var processRolePicker = selectEnityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<ProcessRolePicker>("ProcessRolePickerControl");
            var selectedEnityItemsArea = WizardForm.WizardPages[0].FindControl<Panel>("selectedEnityItemsArea");

            var sbjs = new StringBuilder();

            switch (EntityType)
            {
                case "User":
                    if (employeePicker != null)
                        PermissionList = employeePicker.PermissionList;
                    break;
                case "Group":
                    if (groupPicker != null)
                        PermissionList = groupPicker.PermissionList;
                    break;
                case "ProcessRole":
                    PermissionList = processRolePicker.PermissionList;
                    break;
            }

            // Each item is rendered as a label with its name HTML-encoded and followed by ";". For
            // example, "Sales" and "HR" become "Sales;" and "HR;", each with 5px right padding and
            // the item's description as tooltip.
            selectedEnityItemsArea.Controls.Clear();
            var sb = new StringBuilder();
            using (var stringWriter = new StringWriter(sb))
            using (var htmlWriter = new HtmlTextWriter(stringWriter))
            {
                foreach (var item in PermissionList)
                {
                    var itemLabel = new Label
                    {
                        ID = item.Id,
                        Text = AntiXss.HtmlEncode(item.Name + ";"),
                        ToolTip = item.Description,
                        CssClass = "wzSmallText",
                        Style = { [HtmlTextWriterStyle.PaddingRight] = "5px" }
                    };

                    itemLabel.RenderControl(htmlWriter);
                }
            }

            // The rendered markup is passed to saveAndCloseEntitySelector, which puts it into the
            // panel and closes the window.
            sbjs.AppendFormat("saveAndCloseEntitySelector('{0}');\n", sb);
            ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), "appendData", sbjs.ToString(), true);
        }

        protected void SelectedEnityItemsAreaCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            var selectedEnityItemsArea = WizardForm.WizardPages[0].FindControl<Panel>("SelectedEnityItemsArea");
            // Valid when the panel is hidden, as in edit mode, or when PermissionList holds at
            // least one item.
            args.IsValid = !selectedEnityItemsArea.Visible || (this.PermissionList != null && this.PermissionList.Any());
        }

        /// <summary>
        /// Returns an empty message for any unrecognised EntityType.
        /// </summary>
        private string GetErrorMessage()
        {
            switch (EntityType)
            {
                case "User":
                    {
                        return "Please select at least one user.";
                    }
                case "Group":
                    {
                        return "Please select at least one group.";
                    }
                case "ProcessRole":
                    {
                        return "Please select at least one process role.";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }
    }
}
