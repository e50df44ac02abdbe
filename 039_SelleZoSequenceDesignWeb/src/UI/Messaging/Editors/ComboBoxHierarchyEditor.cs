/*
 * Edits the escalation level of an ObsRecipient through a fixed five-item drop-down whose values
 * are the strings "0" to "4". CreateChildControls builds the combo box and a custom validator. The
 * validator's server handler and the client function registered in OnPreRender apply the same
 * rule: an enabled box needs a value other than "0", and a disabled box must hold "0".
 * SetHierarchy loads the selection from the recipient or, when it has no organization role name,
 * from the posted form, and Save writes the parsed value back. Every member that touches the combo
 * box calls EnsureChildControls first, because the field is null until the children exist.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Utility;
using System;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    [Serializable]
    public class ComboBoxHierarchyEditor : HierarchyEditor
    {
        /// <summary>
        /// Created in CreateChildControls; null until EnsureChildControls has run.
        /// </summary>
        private ComboBox comboBox;

        public override bool Enabled
        {
            get 
            {
                return base.Enabled;
            }
            set
            {
                // Builds the children first so comboBox is not null; the box's enabled state is
                // kept equal to the editor's, and the validation rule depends on that.
                EnsureChildControls();

                base.Enabled = value;

                comboBox.Enabled = value;
            }
        }

        /// <summary>
        /// Passes the client focus handler name through to the inner combo box, creating it on
        /// demand.
        /// </summary>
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

            // The items are fixed below, so load on demand is off and custom text is not allowed;
            // only the five listed values can be selected.
            comboBox = new ExtendedComboBox();
            comboBox.ID = "HierarchyComboBox";
            comboBox.EnableAutomaticLoadOnDemand = false;
            comboBox.EnableLoadOnDemand = false;
            comboBox.EnableEmbeddedSkins = false;
            comboBox.Skin = "ClassicWizard";
            comboBox.AllowCustomText = false;
            comboBox.Width = System.Web.UI.WebControls.Unit.Pixel(60);
            comboBox.Filter = RadComboBoxFilter.None;
            comboBox.MarkFirstMatch = false;
            comboBox.CloseDropDownOnBlur = true;
            comboBox.CausesValidation = false;
            // The empty-text item with value "0" stands for no level chosen; the validator
            // requires this value while the box is disabled.
            comboBox.Items.Add(new RadComboBoxItem(string.Empty, 0.ToString()));
            comboBox.Items.Add(new RadComboBoxItem("Direct", 1.ToString()));
            comboBox.Items.Add(new RadComboBoxItem("X2", 2.ToString()));
            comboBox.Items.Add(new RadComboBoxItem("X3", 3.ToString()));
            comboBox.Items.Add(new RadComboBoxItem("Top", 4.ToString()));

            var validator = new System.Web.UI.WebControls.CustomValidator();
            validator.ID = "HierarchyComboBoxCustomFieldValidator";
            // Refers to the combo box by its ID, so both controls are added to the same container
            // below.
            validator.ControlToValidate = "HierarchyComboBox";
            validator.SetFocusOnError = true;
            validator.ErrorMessage = "A valid hierarchy is required for the selected role.";
            validator.Display = System.Web.UI.WebControls.ValidatorDisplay.None;
            // Validation runs even when the box posts empty text, so the empty "0" item is still
            // checked.
            validator.ValidateEmptyText = true;
            validator.ClientValidationFunction = "ValidateHierarchyComboBox";
            validator.ServerValidate += OnServerValidate;

            Controls.Add(comboBox);
            Controls.Add(validator);

            // Marks the children as built so later EnsureChildControls calls do not create them
            // again.
            ChildControlsCreated = true;
        }

        private void OnServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // Valid when the enabled state and the test "a value other than "0" is selected"
            // agree. For example, enabled with "2" is valid, enabled with "0" is invalid, and
            // disabled with "3" is invalid.
            args.IsValid = (comboBox.Enabled == (comboBox.SelectedValue != 0.ToString()));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Client mirror of OnServerValidate: it finds the box by the validated control's
            // client ID, and a missing selected item is always invalid.
            var script = @"function ValidateHierarchyComboBox(sender, args)
{
    var hierarchyComboBox = $find(sender.controltovalidate);
    var item = hierarchyComboBox.get_selectedItem();

    if (hierarchyComboBox.get_enabled())
    {
        args.IsValid = item !== null && item.get_value() !== ""0"";
        
    }
    else
    {
        args.IsValid = item !== null && item.get_value() === ""0"";
    }
}";

            // With this fixed key, several editors on one page emit the function only once.
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ValidateHierarchyComboBox", script, true);
        }

        public override void SetHierarchy(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRecipient), recipient);

            EnsureChildControls();

            var obsRecipient = (ObsRecipient)recipient;

            // A recipient with a role name has a stored level, which is cast to its integer string
            // to match an item value; otherwise the selection is recovered from the posted form.
            if (!string.IsNullOrEmpty(obsRecipient.OrganizationRoleName))
            {
                comboBox.TrySetSelectedValue(((int)obsRecipient.EscalationLevel).ToString());
            }
            else
            {
                // The combo box posts its JSON client state under its client ID plus
                // "_ClientState", and its text under its unique ID.
                var clientState = Page.Request.Form[comboBox.ClientID + "_ClientState"];
                var recipientHierarchyText = Page.Request.Form[comboBox.UniqueID];

                if (!string.IsNullOrEmpty(clientState))
                {
                    var serializer = new JavaScriptSerializer();

                    try
                    {
                        // A client state that fails to deserialize is ignored, and the current
                        // selection stays as it is.
                        var clientStateValue = serializer.Deserialize<RadComboBoxClientState>(clientState);

                        comboBox.TrySetSelectedValue(clientStateValue.Value);
                    }
                    catch 
                    {
                        // do nothing
                    }
                }
                else if (recipientHierarchyText != null)
                {
                    // Falls back to matching the posted text against item texts such as "X2"; when
                    // nothing matches, the selection stays as it is.
                    RadComboBoxItem item = comboBox.Items.FindItemByText(recipientHierarchyText);

                    if (item != null)
                    {
                        item.Selected = true;
                    }
                }
            }
        }

        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRecipient), recipient);

            EnsureChildControls();

            var obsRecipient = (ObsRecipient)recipient;

            EscalationLevel escalationLevel;

            // Numeric strings parse as the enum's underlying value, so "4" maps to the member with
            // value 4; if parsing fails, the recipient keeps its current level.
            if (Enum.TryParse<EscalationLevel>(this.comboBox.SelectedValue, out escalationLevel))
            {
                obsRecipient.EscalationLevel = escalationLevel;
            }
        }
    }
}
