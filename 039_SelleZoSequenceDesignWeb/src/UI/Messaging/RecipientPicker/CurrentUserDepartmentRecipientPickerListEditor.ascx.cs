/*
 * Keeps a CurrentUserDepartmentsRecipientPickerList's CascadeDown flag in step with one
 * auto-posting checkbox. CreateListValueControls builds the checkbox. Initialize copies the list's
 * flag into it before handing the list to the base. The change handler writes the checked state
 * back into the list and marks the editor as changed.
 */
using System;
using SelleZo.Sequence.Messaging;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
    public sealed class CurrentUserDepartmentRecipientPickerListEditor : RecipientPickerListSourceEditor
    {
        private static readonly Type supportedListType = typeof(CurrentUserDepartmentsRecipientPickerList);
        private CheckBox cascadeDownCheckBox;

        internal override Type SupportedListType
        {
            get { return supportedListType; }
        }

        protected override void CreateListValueControls()
        {
            this.cascadeDownCheckBox = new CheckBox();
            this.cascadeDownCheckBox.Text = "Cascade to child departments";
            // The handler runs on the postback that AutoPostBack triggers, so each toggle is
            // stored in the list at once.
            this.cascadeDownCheckBox.CheckedChanged += 
                new EventHandler(this.OnCascadeDownCheckBoxCheckedChanged);
            this.cascadeDownCheckBox.AutoPostBack = true;
            this.Controls.Add(this.cascadeDownCheckBox);
        }

        protected override void Initialize(RecipientPickerList list)
        {
            // The "as" cast leaves the checkbox untouched when the list is of another type,
            // instead of throwing.
            var recipientList = list as CurrentUserDepartmentsRecipientPickerList;
            
            if (recipientList != null)
            {
                this.cascadeDownCheckBox.Checked = recipientList.CascadeDown;
            }
            
            base.Initialize(list);
        }

        /// <summary>
        /// The editor's PickerList must be a CurrentUserDepartmentsRecipientPickerList here, or the
        /// direct cast throws.
        /// </summary>
        private void OnCascadeDownCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            ((CurrentUserDepartmentsRecipientPickerList)this.PickerList).CascadeDown =
                this.cascadeDownCheckBox.Checked;
            // Records that this editor has modified the list.
            this.hasChanges = true;
        }
    }
}
