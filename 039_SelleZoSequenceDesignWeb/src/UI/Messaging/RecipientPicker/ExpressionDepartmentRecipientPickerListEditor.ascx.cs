/*
 * Adds a cascade-to-child-departments checkbox to the expression editor it derives from. The base
 * creates the expression label, textbox and wizard button, and this class appends the checkbox
 * after them. It also overrides the wizard title and the supported list type. Initialize sets the
 * checkbox from an ExpressionDepartmentRecipientPickerList and then lets the base load the
 * expression text. Toggling the checkbox posts back and stores CascadeDown on the picker list.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Design.Web.UI.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
    public sealed class ExpressionDepartmentRecipientPickerListEditor : ExpressionUserRecipientPickerListEditor
    {
        /// <summary>
        /// Returned through ExpressionWizardTitle, so the base puts this heading on its wizard
        /// dialog in place of "User Expression".
        /// </summary>
        private static readonly string expressionWizardTitle = "Department Expression";
        private static readonly Type supportedListType = typeof(ExpressionDepartmentRecipientPickerList);
        private CheckBox cascadeDownCheckBox;

        protected override string ExpressionWizardTitle
        {
            get { return ExpressionDepartmentRecipientPickerListEditor.expressionWizardTitle; }
        }


        /// <summary>
        /// Creates the list value controls.
        /// </summary>
        protected override void CreateListValueControls()
        {
            // The base runs first, so the expression controls exist and come before the checkbox
            // in the control tree.
            base.CreateListValueControls();

            this.cascadeDownCheckBox = new CheckBox();
            this.cascadeDownCheckBox.Text = "Cascade to child departments";
            this.cascadeDownCheckBox.CheckedChanged += 
                new EventHandler(this.OnCascadeDownCheckBoxCheckedChanged);
            this.cascadeDownCheckBox.AutoPostBack = true;
            this.Controls.Add(this.cascadeDownCheckBox);
        }

        internal override Type SupportedListType
        {
            get { return ExpressionDepartmentRecipientPickerListEditor.supportedListType; }
        }

        protected override void Initialize(RecipientPickerList list)
        {
            // A list of another type leaves the checkbox as it is, but base.Initialize still casts
            // the list to ExpressionRecipientPickerList.
            var recipientList = list as ExpressionDepartmentRecipientPickerList;
            if (recipientList != null)
            {
                this.cascadeDownCheckBox.Checked = recipientList.CascadeDown;
            }
            
            base.Initialize(list);
        }

        /// <summary>
        /// Needs PickerList to be an ExpressionDepartmentRecipientPickerList, or the cast throws.
        /// </summary>
        private void OnCascadeDownCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            ((ExpressionDepartmentRecipientPickerList)this.PickerList).CascadeDown =
                this.cascadeDownCheckBox.Checked;

            this.hasChanges = true;
        }
    }
}
