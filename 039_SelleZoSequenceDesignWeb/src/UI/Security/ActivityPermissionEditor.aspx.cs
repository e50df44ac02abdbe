/*
 * Lets a designer grant or edit activity permissions for users, groups or process roles. The
 * EntityType query value picks a picker user control. OnInit loads that picker into a wizard page
 * nested in a RadWindow. OnPreRender then sets the page up in one of two modes. Edit mode is used
 * when permissionId names an existing permission; otherwise the page adds new ones.
 * CopySelectedItemsToTextArea moves the picker's selection into the view-state PermissionList and
 * sends the rendered items to the browser. OnApplyAndAddNext either updates the existing
 * permission or adds one record per selected entity, then redirects to ActivityPermissions.aspx
 * with the same query string.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using System.Collections.Generic;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Security.Controls;
using SelleZo.Sequence.Design.Web.UI.WebControls.Misc;


namespace SelleZo.Sequence.Design.Web.UI.Security
{
    /// <summary>
    /// Provides the activity permission editor page.
    /// </summary>
    public class ActivityPermissionEditor : BaseOrganizationBasedActivityPermissionsPage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage AssignPermissionsPage;

        /// <summary>
        /// Holds the entities chosen in the picker so they survive the postbacks between selecting
        /// and applying. Because it lives in ViewState, the items must be serializable, which
        /// EntitySelectedForPermission is. It stays null until CopySelectedItemsToTextArea runs.
        /// </summary>
        private IEnumerable<EntitySelectedForPermission> PermissionList
        {
            get => ViewState.Get<IEnumerable<EntitySelectedForPermission>>("Permissions");
            set => ViewState.Set("Permissions", value);
        }

        public string EntityType => Request.QueryString["EntityType"];
       
        public string EntityName => Request.QueryString["Name"];

        /// <summary>
        /// A missing or empty value yields Guid.Empty, which puts the page in add mode. A value
        /// that is not a valid Guid makes the Guid constructor throw FormatException.
        /// </summary>
        public Guid PermissionId => string.IsNullOrEmpty(Request.QueryString["permissionId"]) ? Guid.Empty : new Guid(Request.QueryString["permissionId"]);

        private Control pickerControl;

        /// <summary>
        /// Expression-bodied, so every read calls the service again and returns the current stored
        /// permission. OnApplyAndAddNext and UpdateActivityPermissionRecord each read it
        /// separately.
        /// </summary>
        public SelleZo.Sequence.Security.Permission ActivityPermission => AuthorizationService2.GetActivityPermission(PermissionId);

        /// <summary>
        /// Adding and updating go through this interface, while reading a single permission goes
        /// through AuthorizationService2 below.
        /// </summary>
        public IAuthorizationService AuthorizationService => Engine.GetServiceWithCheck<IAuthorizationService>();

        public IAuthorizationService2 AuthorizationService2 => Engine.GetServiceWithCheck<IAuthorizationService2>();

        /// <summary>
        /// Emits two client functions. closeEntitySelector finds the RadWindow's client object by
        /// ClientID with $find and passes it to top.closeDialog. saveAndCloseEntitySelector
        /// replaces the panel's innerHTML with the given markup and then closes the window.
        /// </summary>
        private void RegisterClientScript(string selectEntityRadWindow, string selectedEnityItemsArea, string data)
        {
            StringBuilder code = new StringBuilder();

            code.Append("function closeEntitySelector() {");
            code.AppendFormat("var window = $find('{0}');\n", selectEntityRadWindow);
            code.Append("top.closeDialog(window);}\n");

            code.Append("function saveAndCloseEntitySelector(data) {");
            code.AppendFormat("var panel = document.getElementById('{0}');\n", selectedEnityItemsArea);
            code.Append("panel.innerHTML = data;\n");
            code.Append("closeEntitySelector();}\n");

            // The fixed key "EntitySelectorWindow" with typeof(Page) means a second registration
            // in the same request is ignored. The final true wraps the code in script tags.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "EntitySelectorWindow", code.ToString(), true);
        }

        /// <summary>
        /// The picker is created on every request, postbacks included, and before view state and
        /// posted data are loaded. This lets its state be restored and its events fire. An
        /// EntityType other than the three cases leaves pickerControl null, so no picker is added.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            switch (EntityType)
            {
                case "User":
                    pickerControl = LoadControl("Controls/EmployeePicker.ascx");
                    // These IDs are the ones OnPreRender and CopySelectedItemsToTextArea look up
                    // with FindControl. Renaming one requires changing those lookups too.
                    pickerControl.ID = "EmployeePickerControl";
                    break;
                case "Group":
                    pickerControl = LoadControl("Controls/GroupPicker.ascx");
                    pickerControl.ID = "GroupPickerControl";
                    break;
                case "ProcessRole":
                    pickerControl = LoadControl("Controls/ProcessRolePicker.ascx");
                    pickerControl.ID = "ProcessRolePickerControl";
                    break;
            }

            if (pickerControl != null)
            {
                // The picker's host is reached by this path: first outer wizard page, then
                // SelectEntityRadWindow, then its first child, then RadWindowWizardForm, then its
                // first page. The same path is repeated wherever the picker is looked up.
                RadWindow selectEntityRadWindow = WizardForm.WizardPages[0].FindControl<RadWindow>("SelectEntityRadWindow");
                WizardPage wizardPage = selectEntityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0];

                // Add the content control (the picker), using the RadWindow's wizard page as parent control
                wizardPage.Title = GetWizardPageTitle();
                wizardPage.FindControl<PlaceHolder>("RadWindowWizardPlaceHolder").Controls.Add(pickerControl);

            }
        }
        /// <summary>
        /// Gives the title for the picker window's wizard page, matching the three entity types,
        /// and an empty string for any other value.
        /// </summary>
        private string GetWizardPageTitle()
        {
            switch (EntityType)
            {
                case "User":
                    return "Select Users";
                case "Group":
                    return "Select Groups";
                case "ProcessRole":

                    return "Select Process Roles";
            }
            return string.Empty;
        }
        /// <summary>
        /// Edit mode needs both a non-empty PermissionId and a permission the service actually
        /// returns. Otherwise the page runs in add mode, which shows the selection area, labels it
        /// for the entity type and wires up the picker window.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            SelleZo.Sequence.Security.Permission permission = ActivityPermission;

            HtmlGenericControl groupSettings = this.WizardForm.WizardPages[0].FindControl<HtmlGenericControl>("GroupSettings");
            DropDownList permissionDropDown = this.WizardForm.WizardPages[0].FindControl<DropDownList>("PermissionDropDown");

            WizardTemplatedPage wizardPage = this.WizardForm.ActivePage as WizardTemplatedPage;

            RadWindow selectEntityRadWindow = this.WizardForm.WizardPages[0].FindControl<RadWindow>("SelectEntityRadWindow");
            CustomValidator selectedEnityItemsAreaCustomValidator = this.WizardForm.WizardPages[0].FindControl<CustomValidator>("SelectedEnityItemsAreaCustomValidator");

            // The ActivityPermission getter was read once into permission above, so this branch
            // and the controls it fills use that single fetch.
            if (PermissionId != Guid.Empty && permission != null)
            {
                // Controls are filled from the stored permission only on the first GET, so values
                // the user changes are not overwritten on later postbacks.
                if (!IsPostBack)
                {
                    // Dropdown values are the integer values of ActivityPermissionAccess. For
                    // example, an access whose enum value is 2 selects the item with value "2".
                    permissionDropDown.TrySetSelectedValue(((int)permission.PermissionAccess).ToString());
                    wizardPage.Title = "Edit Permission - " + EntityName;

                    if (EntityType.CompareTo("Group") == 0)
                    {
                        groupSettings.Visible = true;

                        CheckBox publichCheckBox = this.WizardForm.WizardPages[0].FindControl<CheckBox>("PublichCheckBox");
                        publichCheckBox.Checked = permission.PublicMode;
                        DropDownList cascade = this.WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown");
                        // Cascading only applies to public permissions. A non-public permission
                        // shows CascadeType.None and locks the dropdown, the same rule
                        // OnPublichCheckBoxCheckedChanged applies when the box is toggled.
                        if (!publichCheckBox.Checked)
                        {
                            cascade.TrySetSelectedValue(((int)CascadeType.None).ToString());
                            cascade.Enabled = false;
                        }
                        else
                        {

                            cascade.TrySetSelectedValue(((int)permission.CascadeType).ToString());
                        }

                        CheckBox PropagateToSubgroupsCheckBox = this.WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox");
                        // The "propagate to subgroups" box maps onto the permission's
                        // IsEntireOrganization flag. OnApplyAndAddNext reads it back into the same
                        // field.
                        PropagateToSubgroupsCheckBox.Checked = permission.IsEntireOrganization;
                    }
                }
                // In edit mode the entity is already fixed, so the picker window never opens on
                // its own.
                selectEntityRadWindow.VisibleOnPageLoad = false;//inits closed
            }
            else
            {
                Panel selectedEnityItemsArea = this.WizardForm.WizardPages[0].FindControl<Panel>("SelectedEnityItemsArea");
                // OnInit loaded only the picker whose ID matches EntityType. Each case below
                // touches only the picker for its own type; only ProcessRole uses its picker here.
                Controls.GroupPicker groupPicker = selectEntityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<Controls.GroupPicker>("GroupPickerControl");
                EmployeePicker employeePicker = selectEntityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<EmployeePicker>("EmployeePickerControl");
                ProcessRolePicker processRolePicker = selectEntityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<ProcessRolePicker>("ProcessRolePickerControl");

                Button selectedEnityItemsButton = this.WizardForm.WizardPages[0].FindControl<Button>("SelectedEnityItemsButton");
                Label assignLabel = this.WizardForm.WizardPages[0].FindControl<Label>("Assign");
                Label instructionsLabel = this.WizardForm.WizardPages[0].FindControl<Label>("AssignInstruction");

                selectedEnityItemsButton.Visible = true;
                selectedEnityItemsArea.Visible = true;


                switch (EntityType)
                {
                    case "User":
                        wizardPage.Title = "Assign User Permissions";
                        assignLabel.Text = "Users";
                        instructionsLabel.Text = "Click inside the text area to add users.";
                        break;
                    case "Group":
                        wizardPage.Title = "Assign Group Permissions";

                        groupSettings.Visible = true;

                        assignLabel.Text = "Groups";
                        instructionsLabel.Text = "Click inside the text area to add groups.";
                        break;
                    case "ProcessRole":
                        wizardPage.Title = "Assign Process Role Permissions";
                        // The workflow is assigned before RefreshProcessRoles is called, so the
                        // refresh works against this page's workflow.
                        processRolePicker.Workflow = Workflow;
                        processRolePicker.RefreshProcessRoles();

                        assignLabel.Text = "Process Roles";
                        instructionsLabel.Text = "Click inside the text area to add process roles.";
                        break;
                }

                // Ties the window to the selection panel, so clicking inside the panel opens the
                // picker, as the instruction text says.
                selectEntityRadWindow.OpenerElementID = selectedEnityItemsArea.ClientID;
                // The picker opens automatically on the first load of add mode but stays closed
                // after postbacks, such as the one that copies the selection back.
                selectEntityRadWindow.VisibleOnPageLoad = !IsPostBack;

                this.RegisterControlOnClient(selectedEnityItemsArea);

                // Passes the ClientIDs so the generated client functions address the rendered
                // window and panel.
                RegisterClientScript(selectEntityRadWindow.ClientID, selectedEnityItemsArea.ClientID, "");
            }

            if (!IsPostBack)
            {
                // The message follows the entity type. It is set only on the first load, like the
                // other first-load settings above.
                selectedEnityItemsAreaCustomValidator.ErrorMessage = GetErrorMessage();
            }
        }


        /// <summary>
        /// Keeps the cascade dropdown consistent with the public flag. Unchecking resets it to None
        /// and disables it. Checking only re-enables it and leaves None selected until the user
        /// picks another value.
        /// </summary>
        protected void OnPublichCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            DropDownList cascade = this.WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown");
            if (!((CheckBox)sender).Checked)
            {
                cascade.TrySetSelectedValue(((int)CascadeType.None).ToString());
                cascade.Enabled = false;
            }
            else
            {
                cascade.Enabled = true;
            }
        }

        /// <summary>
        /// Does nothing unless page validation passed, including the selection validator. It then
        /// chooses between updating the permission named by permissionId and adding new records for
        /// the entities in PermissionList.
        /// </summary>
        protected void OnApplyAndAddNext(object sender, EventArgs e)
        {
            if (IsValid)
            {
                // Only a null list with no existing permission is caught here. An empty list in
                // add mode is left to the custom validator.
                if (this.PermissionList == null && this.ActivityPermission == null)
                {
                    GetService<IUIService>().ShowError("Please select at least one item.");
                    return;
                }

                // Each new record fills only the identifier for its own entity type: userId,
                // organizationId, or roleActivityId with activityRole. The rest stay at zero,
                // Guid.Empty or defaults, and isEntireWorkFlow is always false.
                int userId = 0;
                int organizationId = 0;
                Guid roleActivityId = Guid.Empty;
                Guid workflowId = WorkflowId;

                bool isEntireOrganization = false;
                bool isEntireWorkFlow = false;
                CascadeType cascadeType = CascadeType.None;
                bool isPublic = false;

                ProcessRole activityRole = 0; ;

                // The selected value is parsed as an int and cast to the enum. int.Parse throws if
                // the value is not numeric.
                ActivityPermissionAccess permissionAccess = (ActivityPermissionAccess)int.Parse(this.WizardForm.WizardPages[0].FindControl<DropDownList>("PermissionDropDown").SelectedValue);

                if (ActivityPermission != null)
                {
                    // Only groups carry public, cascade and whole-organization settings. For users
                    // and process roles the update writes false, CascadeType.None and false.
                    if (EntityType.CompareTo("Group") == 0)
                    {
                        isPublic = this.WizardForm.WizardPages[0].FindControl<CheckBox>("PublichCheckBox").Checked;
                        // The integer is narrowed through byte before becoming a CascadeType, so
                        // dropdown values are expected to lie in 0–255.
                        cascadeType = (CascadeType)(byte)int.Parse(this.WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown").SelectedValue);
                        isEntireOrganization = this.WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked;
                    }
                    UpdateActivityPermissionRecord(permissionAccess, isEntireOrganization, cascadeType, isPublic);
                }
                else
                {
                    switch (EntityType)
                    {
                        case "User":
                            {
                                // One permission record is added per selected entity. For users
                                // the entity Id text is parsed as the integer user id.
                                foreach (EntitySelectedForPermission permission in this.PermissionList)
                                {
                                    userId = int.Parse(permission.Id);
                                    try
                                    {
                                        AddActivityPermissionRecordToDB(ActivityId, userId, organizationId, permissionAccess, roleActivityId, activityRole, isEntireOrganization, cascadeType, isPublic, isEntireWorkFlow);
                                    }
                                    catch (System.Exception) { }
                                }

                            }
                            break;
                        case "Group":
                            {
                                isPublic = this.WizardForm.WizardPages[0].FindControl<CheckBox>("PublichCheckBox").Checked;
                                cascadeType = (CascadeType)(byte)int.Parse(this.WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown").SelectedValue);
                                isEntireOrganization = this.WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked;
                                // The group settings are read once before the loop and applied to
                                // every selected group. The group's Id is used as organizationId.
                                foreach (EntitySelectedForPermission permission in this.PermissionList)
                                {

                                    organizationId = int.Parse(permission.Id);
                                    try
                                    {
                                        AddActivityPermissionRecordToDB(ActivityId, userId, organizationId, permissionAccess, roleActivityId, activityRole, isEntireOrganization, cascadeType, isPublic, isEntireWorkFlow);
                                    }
                                    catch (System.Exception) { }
                                }
                            }
                            break;
                        case "ProcessRole":
                            {
                                foreach (EntitySelectedForPermission permission in this.PermissionList)
                                {
                                    // A process role's Id is Guid text. The role kind comes from
                                    // the display name: "Creator" anywhere in the name gives
                                    // Requestor, for example "Creator of request", and any other
                                    // name gives Recipient.
                                    roleActivityId = new Guid(permission.Id);
                                    activityRole = (permission.Name.Contains("Creator") ? ProcessRole.Requestor : ProcessRole.Recipient);
                                    try
                                    {
                                        AddActivityPermissionRecordToDB(ActivityId, userId, organizationId, permissionAccess, roleActivityId, activityRole, isEntireOrganization, cascadeType, isPublic, isEntireWorkFlow);
                                    }
                                    catch (System.Exception) { }
                                }
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a new Permission from the arguments and adds it through the authorization
        /// service. On success it calls ReturnToPreviusePage. That redirect does not end the
        /// response, so a caller's loop goes on adding the remaining entities. On failure the
        /// exception message is shown through IUIService.
        /// </summary>
        protected void AddActivityPermissionRecordToDB(System.Guid activityId, int userId, int organizationId, ActivityPermissionAccess permissionAccess, Guid roleActivityId, ProcessRole activityRole, bool isEntireOrganization, CascadeType cascadeType, bool publicMode, bool entireWorkflow)
        {
            SelleZo.Sequence.Security.Permission entity = new SelleZo.Sequence.Security.Permission(
                                            activityId, userId, organizationId, permissionAccess,
                                            roleActivityId, activityRole, isEntireOrganization,
                                            cascadeType, publicMode, entireWorkflow);
            try
            {
                AuthorizationService.AddActivityPermission(entity);
                ReturnToPreviusePage(null, null);
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError("The permission could not be added: " + ex.Message);
            }
        }

        protected void UpdateActivityPermissionRecord(ActivityPermissionAccess permissionAccess, bool isEntireOrganization, CascadeType cascadeType, bool publicMode)
        {
            // Changes the object returned by this read of ActivityPermission and saves it. The
            // record's identity fields are left as stored, and only access, organization, cascade
            // and public settings are overwritten.
            SelleZo.Sequence.Security.Permission entity = ActivityPermission;
            entity.PermissionAccess = permissionAccess;
            entity.IsEntireOrganization = isEntireOrganization;
            entity.CascadeType = cascadeType;
            entity.PublicMode = publicMode;

            try
            {
                AuthorizationService.UpdateActivityPermission(entity);
                // Passing false avoids ending the response. Ending it would throw
                // ThreadAbortException, which the catch below would report as a failed update.
                Response.Redirect(string.Format("ActivityPermissions.aspx{0}", Request.Url.Query), false);
            }
            catch (System.Exception ex)
            {
                GetService<IUIService>().ShowError("The permission could not be updated: " + ex.Message);
            }
        }

        /// <summary>
        /// Request.Url.Query includes its leading '?'. For example
        /// "?WorkflowId=…&amp;ActivityId=…&amp;EntityType=User" becomes
        /// "ActivityPermissions.aspx?WorkflowId=…&amp;ActivityId=…&amp;EntityType=User", so the
        /// list page keeps the workflow and activity.
        /// </summary>
        protected void ReturnToPreviusePage(object sender, System.EventArgs e)
        {
            Response.Redirect(string.Format("ActivityPermissions.aspx{0}", Request.Url.Query), false);
        }


        /// <summary>
        /// Takes the current selection from the picker that matches EntityType and stores it in
        /// PermissionList. It renders each item as a label into an HTML string, then registers a
        /// script that calls saveAndCloseEntitySelector with that markup to fill the panel in the
        /// browser and close the picker window.
        /// </summary>
        public void CopySelectedItemsToTextArea(object sender, System.EventArgs e)
        {
            Control selectEntityRadWindow = WizardForm.WizardPages[0].FindControl<RadWindow>("SelectEntityRadWindow");
            EmployeePicker employeePicker = selectEntityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<EmployeePicker>("EmployeePickerControl");
            Controls.GroupPicker groupPicker = selectEntityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<Controls.GroupPicker>("GroupPickerControl");
            ProcessRolePicker processRolePicker = selectEntityRadWindow.Controls[0].FindControl<WizardForm>("RadWindowWizardForm").WizardPages[0].FindControl<ProcessRolePicker>("ProcessRolePickerControl");

            Panel selectedEnityItemsArea = this.WizardForm.WizardPages[0].FindControl<Panel>("selectedEnityItemsArea");

            StringBuilder sb = new StringBuilder();

            switch (EntityType)
            {
                case "User":
                    if (employeePicker != null) this.PermissionList = employeePicker.PermissionList;
                    break;
                case "Group":
                    if (groupPicker != null) this.PermissionList = groupPicker.PermissionList;
                    break;
                case "ProcessRole":
                    this.PermissionList = processRolePicker.PermissionList;
                    break;
            }

            selectedEnityItemsArea.Controls.Clear();

            // Each selected item is rendered as a label whose text is HTML encoded to prevent XSS.
            StringBuilder sbSelectedEnityItems = new StringBuilder();
            // The labels are never added to the page's control tree; HtmlTextWriter renders them
            // straight into a string that becomes the client-side content.
            using (StringWriter sw = new StringWriter(sbSelectedEnityItems))
            {
                using (HtmlTextWriter writer = new HtmlTextWriter(sw))
                {
                    foreach (EntitySelectedForPermission entityItem in this.PermissionList)
                    {
                        // The entity Id becomes the label ID, the Name plus ";" becomes the text
                        // and the Description becomes the tooltip. For example, names A and B
                        // render as "A;" and "B;" with 5px right padding.
                        System.Web.UI.WebControls.Label itemLabel = new Label()
                        {
                            ID = entityItem.Id,
                            Text = AntiXss.HtmlEncode(entityItem.Name + ";"),
                            ToolTip = entityItem.Description,
                            CssClass = "wzSmallText",
                            Style = { [HtmlTextWriterStyle.PaddingRight] = "5px" }
                        };
                        itemLabel.RenderControl(writer);
                    }
                }
            }

            // JavaScriptStringEncode escapes quotes and control characters so the rendered markup
            // fits inside the single-quoted JavaScript string argument.
            sb.AppendFormat("saveAndCloseEntitySelector('{0}');\n", System.Web.HttpUtility.JavaScriptStringEncode(sbSelectedEnityItems.ToString()));
            // The fixed key "appendData" means only one such block is registered per request.
            ScriptManager.RegisterClientScriptBlock(this.Page, typeof(Page), "appendData", sb.ToString(),
                true);
        }

        /// <summary>
        /// When the selection panel is hidden (edit mode) the check always passes. Otherwise at
        /// least one entity must be held in PermissionList from an earlier copy of the picker
        /// selection.
        /// </summary>
        protected void SelectedEnityItemsAreaCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            Panel selectedEnityItemsArea = this.WizardForm.WizardPages[0].FindControl<Panel>("SelectedEnityItemsArea");
            args.IsValid = !selectedEnityItemsArea.Visible || (this.PermissionList != null && this.PermissionList.Any());
        }

        /// <summary>
        /// Returns the validator text for the current entity type and an empty string for any other
        /// type.
        /// </summary>
        private string GetErrorMessage()
        {
            switch (this.EntityType)
            {
                case "User":
                    return "Please select at least one user.";
                case "Group":
                    return "Please select at least one group.";
                case "ProcessRole":
                    return "Please select at least one process role.";
            }

            return string.Empty;
        }
    }
}
