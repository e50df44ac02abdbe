/*
 * Edits a predefined department recipient list and adds a cascade-to-child-departments checkbox.
 * The selection wizard opens with the Department recipient type. Choosing recipients, keeping them
 * in view state and copying them to the list all happen in the base class. This class only adds
 * the checkbox, loads it from the list's CascadeDown value and writes it back on change. The label
 * text is not overridden, so it keeps the base's "Users:" text.
 */
using System;
using SelleZo.Sequence.Messaging;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
    public sealed class PredefinedDepartmentsMembersRecipientPickerListEditor : PredefinedUserRecipientsPickerListEditor
    {
        private static readonly Type supportListType = typeof(PredefinedDepartmentsMembersRecipientPickerList);
        private CheckBox cascadeDownCheckBox;

        internal override Type SupportedListType
        {
            get { return PredefinedDepartmentsMembersRecipientPickerListEditor.supportListType; }
        }

        internal override RecipientPickerListSelector.RecipientType RecipientType
        {
            // This value goes into the wizard URL's recipientType query value, so the dialog
            // offers departments.
            get { return RecipientPickerListSelector.RecipientType.Department; }
        }

        protected override void CreateListValueControls()
        {
            // Base controls come first, so the checkbox follows the label, textbox, button and
            // hidden field.
            base.CreateListValueControls();

            this.cascadeDownCheckBox = new CheckBox();
            this.cascadeDownCheckBox.Text = "Cascade to child departments";
            this.cascadeDownCheckBox.CheckedChanged += new EventHandler(this.OnCascadeDownCheckBoxCheckedChanged);
            this.cascadeDownCheckBox.AutoPostBack = true;
            this.Controls.Add(this.cascadeDownCheckBox);
        }

        protected override void Initialize(RecipientPickerList list)
        {
            // The base loads the selected recipients into view state first. The checkbox is
            // independent of that, so the order does not affect it.
            base.Initialize(list);

            // A list of another type leaves the checkbox unchanged, though the base's own cast has
            // already required a PredefinedUserRecipientsPickerList.
            var recipientList = list as PredefinedDepartmentsMembersRecipientPickerList;
            if (recipientList != null)
            {
                this.cascadeDownCheckBox.Checked = recipientList.CascadeDown;
            }
        }

        /// <summary>
        /// PickerList must be a PredefinedDepartmentsMembersRecipientPickerList, or the cast
        /// throws.
        /// </summary>
        private void OnCascadeDownCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            ((PredefinedDepartmentsMembersRecipientPickerList)this.PickerList).CascadeDown =
                this.cascadeDownCheckBox.Checked;
            this.hasChanges = true;
        }
    }
}
