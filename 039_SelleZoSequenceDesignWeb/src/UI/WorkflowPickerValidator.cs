/*
 * Validates a WorkflowPicker: the server check passes only when the picker's SelectedWorkflow
 * resolves, and the client check uses the script function the picker generates.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowPickerValidator : BaseValidator
    {
        public WorkflowPickerValidator()
        {}

        /// <summary>
        /// Looked up by ControlToValidate in this validator's naming container. A missing control,
        /// or one that isn't a WorkflowPicker, throws InvalidOperationException.
        /// </summary>
        private WorkflowPicker ControlToValidateObject
        {
            get
            {
                var picker = NamingContainer.FindControl(ControlToValidate) as WorkflowPicker;

                if (picker == null)
                {
                    throw new InvalidOperationException("The control with ID '" + ControlToValidate + "' was not found or must be of type '" + typeof(WorkflowPicker).FullName + "'.");
                }

                return picker;
            }
        }

        protected override bool EvaluateIsValid()
        {
            return ControlToValidateObject.SelectedWorkflow != null;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            var workflowPicker = ControlToValidateObject;
            // Passing true HTML-encodes the generated script inside the attribute value.
            writer.AddAttribute("clientvalidationfunction", workflowPicker.GetClientValidationFunction(), true);
        }
    }
}
