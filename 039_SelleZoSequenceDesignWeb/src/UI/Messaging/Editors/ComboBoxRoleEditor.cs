/*
 * Lets the user pick an organization role for an ObsRecipient from a load-on-demand combo box fed
 * by an entity data source, and keeps a paired hierarchy editor enabled only while a role is
 * chosen. CreateChildControls builds the data source, a data manager proxy, the combo box and a
 * custom validator in one container. SetRole fills the box from the recipient's stored role or
 * from the posted form, and Save writes the selected value back as the role name. The server
 * SelectedIndexChanged handler and SynchronizeWithHierarchyEditor both refresh the hierarchy
 * editor's Enabled state. In the browser, scripts registered in OnPreRender do the same enabling
 * and disabling without a postback.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Activities;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using static SelleZo.Sequence.Workflow;
using System;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ComboBoxRoleEditor : RoleEditor
    {
        /// <summary>
        /// Null until the child controls are created; every member that uses it calls
        /// EnsureChildControls first.
        /// </summary>
        private ComboBox comboBox;

        /// <summary>
        /// Subscribers attach directly to the inner combo box's event, next to this editor's own
        /// handler wired in CreateChildControls.
        /// </summary>
        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged
        {
            add
            {
                EnsureChildControls();

                comboBox.SelectedIndexChanged += value;
            }
            remove
            {
                EnsureChildControls();

                comboBox.SelectedIndexChanged -= value;
            }
        }

        public override string OnClientFocus
        {
            get
            {
                EnsureChildControls();

                return comboBox.OnClientFocus;
            }
            set
            {
                EnsureChildControls();

                comboBox.OnClientFocus = value;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            comboBox = new ExtendedComboBox();
            comboBox.ID = "RoleComboBox";
            comboBox.Width = System.Web.UI.WebControls.Unit.Percentage(100);
            // Items come from the data source added below; the role's Name is posted as the value
            // and its Alias is shown as the text.
            comboBox.DataSourceID = "dsRolesDataSource";
            comboBox.DataValueField = "Name";
            comboBox.DataTextField = "Alias";
            // Items are fetched from the server as the user types, ten per request, with a box
            // that offers more results.
            comboBox.EnableAutomaticLoadOnDemand = true;
            comboBox.EnableLoadOnDemand = true;
            comboBox.ItemsPerRequest = 10;
            comboBox.ShowMoreResultsBox = true;
            comboBox.EnableEmbeddedSkins = false;
            comboBox.Skin = "ClassicWizard";
            comboBox.CausesValidation = false;
            // These client handlers are defined in the script that OnPreRender registers when a
            // hierarchy editor is paired.
            comboBox.OnClientSelectedIndexChanged = "OnRoleEditorClientSelectedIndexChanged";
            comboBox.OnClientTextChange = "OnRoleEditorClientClientTextChange";
            // After a selection postback, this handler decides again whether the hierarchy editor
            // should be enabled.
            comboBox.SelectedIndexChanged += OnSelectedIndexChanged;

            var dataSource = new DataSource();
            dataSource.ID = "dsRolesDataSource";
            dataSource.AutoSort = true;
            dataSource.QueryName = "EmployeeTitles";
            dataSource.OrderBy = "Alias";
            // The query supplies the items, while the data context is built separately in
            // OnContextCreating.
            dataSource.ContextCreating += OnContextCreating;

            var dataManager = new DataManagerControlProxy();
            dataManager.ID = "dmRolesDataManager";

            var validator = new System.Web.UI.WebControls.CustomValidator();
            validator.ID = "RoleComboBoxCustomFieldValidator";
            validator.ControlToValidate = "RoleComboBox";
            validator.SetFocusOnError = true;
            validator.ErrorMessage = "A valid role is required.";
            validator.Display = System.Web.UI.WebControls.ValidatorDisplay.None;
            // Empty text is not validated, so a blank role passes; only text without a matching
            // value fails.
            validator.ValidateEmptyText = false;
            validator.ClientValidationFunction = "ValidateRoleComboBox";
            validator.ServerValidate += OnServerValidate;

            // The data source sits in the same container as the combo box so that the DataSourceID
            // lookup finds it.
            Controls.Add(dataSource);
            Controls.Add(dataManager);
            Controls.Add(comboBox);
            Controls.Add(validator);

            ChildControlsCreated = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Client check: valid only when the box has a non-empty value, meaning the text
            // belongs to a loaded item.
            var script = @"function ValidateRoleComboBox(sender, args)
{
    var roleComboBox = $find(sender.controltovalidate);
    var text = roleComboBox.get_text();
    var value = roleComboBox.get_value();
    
    args.IsValid = value !== null && value !== """";
}";

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ValidateRoleComboBox", script, true);

            // The scripts that link editors within a row are registered only when a hierarchy
            // editor is attached.
            if (HierarchyEditor != null)
            {
                // On selection, the script finds the hierarchy editor in the same table row by ID
                // suffix. If that editor's combo box is disabled, it enables the box and selects
                // value "1" so the box's validator passes. When the text is cleared, it selects
                // "0" and disables the hierarchy box, switching the validator off during the
                // change and back on afterwards.
                script = @"
function OnRoleEditorClientSelectedIndexChanged(sender, args)
{    
    var selectedValue = sender.get_value();    

    if (selectedValue !== null && selectedValue !== """")
    {
        var editor = $(""#"" + sender.get_id()).closest(""tr"").find(""[id$='HierarchyEditor']"");
        editor.prop(""disabled"", ""false"");
        editor.off(""click"");
        
        var hierarchyComboBox = editor.find(""[id$='HierarchyComboBox']"")
        
        if (hierarchyComboBox.length === 1)
        {
            hierarchyComboBox = $find(hierarchyComboBox[0].id);
            
            if (!hierarchyComboBox.get_enabled())
            {                
                var item = hierarchyComboBox.findItemByValue(""1"")
                    
                if (item != null)
                {
                    hierarchyComboBox.set_enabled(true);
                    item.select();                        
                }                                         
            }
        }
    }
}

function OnRoleEditorClientClientTextChange(sender, args)
{
    var text = sender.get_text();    

    if (text === null || text === """")
    {
        var editor = $(""#"" + sender.get_id()).closest(""tr"").find(""[id$='HierarchyEditor']"");        
        editor.prop(""disabled"", ""true"");
        editor.click(OnHierarchyEditorClick);

        var hierarchyComboBox = editor.find(""[id$='HierarchyComboBox']"")
        var hierarchyComboBoxValidator = editor.find(""[id$='HierarchyComboBoxCustomFieldValidator']"")

        if (hierarchyComboBox.length === 1)
        {
            hierarchyComboBox = $find(hierarchyComboBox[0].id);
            var notSetHierarchyComboItem = hierarchyComboBox.findItemByValue(""0"");
            ValidatorEnable(hierarchyComboBoxValidator[0], false);
            notSetHierarchyComboItem.select();            
            hierarchyComboBox.disable();
            ValidatorEnable(hierarchyComboBoxValidator[0], true);
        }
    }
}";
                System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "OnRoleEditorClientSelectedIndexChanged", script, true);
            }
        }

        private void OnSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            EnableDisableHierarchyEditor();
        }

        private void OnContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            // NOTE: The QueryName cannot be used for the context, since it is used for selecting.
            var model = GetService<IEntityDataModelService>().GetDataModel((EntityNamespace)"sys:Employees");

            e.DataContext = DataContextManager.CreateDataContext(model, this);
        }

        private void OnServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // Valid when the text and the selected value are both empty or both set. For example,
            // the typed text "Foo" with no matching item leaves the value empty and fails, while a
            // chosen item with text and value passes.
            args.IsValid = (!string.IsNullOrEmpty(comboBox.Text) == !string.IsNullOrEmpty(comboBox.SelectedValue));
        }

        public override void SetRole(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRecipient), recipient);

            EnsureChildControls();

            var obsRecipient = (ObsRecipient)recipient;

            // A stored role name is looked up through the OBS service. If the role is found, its
            // name and title are shown and the method returns; if no role matches, the box is left
            // unchanged.
            if (!string.IsNullOrEmpty(obsRecipient.OrganizationRoleName))
            {
                var organizationRole = WorkflowRuntime.Engine.GetService<IObsService3>().GetOrganizationRoleByName(obsRecipient.OrganizationRoleName);

                if (organizationRole != null)
                {
                    this.comboBox.SelectedValue = organizationRole.RoleName;
                    this.comboBox.Text = organizationRole.RoleTitle;

                    return;
                }
            }
            else
            {
                // Without a stored role, the last posted state is restored: first the JSON client
                // state, then the raw posted text.
                var clientState = Page.Request.Form[comboBox.ClientID + "_ClientState"];
                var recipientRoleText = Page.Request.Form[this.comboBox.UniqueID];

                if (!string.IsNullOrEmpty(clientState))
                {
                    var serializer = new JavaScriptSerializer();

                    try
                    {
                        // A client state that fails to deserialize is ignored.
                        var clientStateValue = serializer.Deserialize<RadComboBoxClientState>(clientState);

                        this.comboBox.SelectedValue = clientStateValue.Value;
                        this.comboBox.Text = clientStateValue.Text;
                    }
                    catch 
                    {
                        // do nothing
                    }
                }
                else if (recipientRoleText != null)
                {
                    // Only the text is restored here; this branch does not set the value.
                    this.comboBox.Text = recipientRoleText;
                }
            }
        }

        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRecipient), recipient);

            EnsureChildControls();

            var obsRecipient = (ObsRecipient)recipient;
            // The selected value, which is the role's Name field, becomes the organization role
            // name.
            obsRecipient.OrganizationRoleName = this.comboBox.SelectedValue;
        }

        public override void SynchronizeWithHierarchyEditor(HierarchyEditor hierarchyEditor)
        {
            base.SynchronizeWithHierarchyEditor(hierarchyEditor);

            // Applies the current role selection to the hierarchy editor right away, so that
            // editor starts disabled when no role is chosen.
            EnableDisableHierarchyEditor();
        }

        private void EnableDisableHierarchyEditor()
        {
            if (HierarchyEditor != null)
            {
                // A value made only of whitespace counts as no role, so the hierarchy editor is
                // disabled for it as well; with no paired editor, nothing happens.
                HierarchyEditor.Enabled = !string.IsNullOrWhiteSpace(this.comboBox.SelectedValue);
            }
        }
    }
}
