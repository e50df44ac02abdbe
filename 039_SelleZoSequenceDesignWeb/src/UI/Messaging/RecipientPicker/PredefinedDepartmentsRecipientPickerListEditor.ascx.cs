/*
 * Edits a predefined list of departments. The base class supplies the recipient selection wizard,
 * which this class opens with the Department recipient type and the "Departments:" label. A
 * checkbox, created after the base controls, mirrors the list's CascadeDown flag. Initialize loads
 * the checkbox after the base has loaded the recipients. The CheckedChanged postback writes the
 * flag back and marks the editor as changed. CopyRecipientsToList is overridden to cast PickerList
 * to the department list type before replacing its recipients. A list of any other type therefore
 * throws there instead of being accepted as the base type.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Messaging;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
    public sealed class PredefinedDepartmentsRecipientPickerListEditor : PredefinedUserRecipientsPickerListEditor
    {
        private static readonly Type supportListType = typeof(PredefinedDepartmentsRecipientPickerList);
        private CheckBox cascadeDownCheckBox;

        internal override Type SupportedListType
        {
            get { return PredefinedDepartmentsRecipientPickerListEditor.supportListType; }
        }

        protected override string RecipientLabelText
        {
            // Shown in the label above the selected-recipients textbox.
            get { return "Departments:"; }
        }

        internal override RecipientPickerListSelector.RecipientType RecipientType
        {
            // Passed as the wizard URL's recipientType, so the dialog lists departments.
            get { return RecipientPickerListSelector.RecipientType.Department; }
        }

        protected override void CreateListValueControls()
        {
            base.CreateListValueControls();

            this.cascadeDownCheckBox = new CheckBox();
            this.cascadeDownCheckBox.Text = "Cascade to child departments";
            this.cascadeDownCheckBox.CheckedChanged += new EventHandler(this.OnCascadeDownCheckBoxCheckedChanged);
            this.cascadeDownCheckBox.AutoPostBack = true;
            this.Controls.Add(this.cascadeDownCheckBox);
        }

        protected override void Initialize(RecipientPickerList list)
        {
            // Loading the base first fills the view-state recipient list. The checkbox setting
            // below does not depend on it.
            base.Initialize(list);

            var recipientList = list as PredefinedDepartmentsRecipientPickerList;
            if (recipientList != null)
            {
                this.cascadeDownCheckBox.Checked = recipientList.CascadeDown;
            }
        }

        protected override void CopyRecipientsToList(List<Recipient> recipients)
        {
            // Casting to the department type means any other PredefinedUserRecipientsPickerList
            // throws InvalidCastException here.
            PredefinedUserRecipientsPickerList predefinedList =
                (PredefinedDepartmentsRecipientPickerList)this.PickerList;

            // Clearing first makes this a replacement rather than an append. For example, a list
            // of A, B copied from C gives just C.
            predefinedList.Recipients.Clear();

            // Recipients are added in the given order, and duplicates are kept.
            for (int i = 0; i < recipients.Count; i++)
                predefinedList.Recipients.Add(recipients[i]);
        }

        private void OnCascadeDownCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            ((PredefinedDepartmentsRecipientPickerList)this.PickerList).CascadeDown =
                this.cascadeDownCheckBox.Checked;
            // Marks the editor as changed after storing the new CascadeDown value.
            this.hasChanges = true;
        }
    }
}
