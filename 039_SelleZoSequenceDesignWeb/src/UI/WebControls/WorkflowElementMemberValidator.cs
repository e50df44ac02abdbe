/*
 * Validates one named member of the edited workflow element or component against the value of
 * ControlToValidate, using a Validator found through the page's services.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class WorkflowElementMemberValidator : BaseValidator
    {

        public string MemberName
        {
            get { return this.ViewState.Get<string>("MemberName"); }
            set { this.ViewState.Set("MemberName", value); }
        }

        public bool UseStaticErrorMessage
        {
            get { return this.ViewState.Get<bool>("UseStaticErrorMessage"); }
            set { this.ViewState.Set<bool>("UseStaticErrorMessage", value); }
        }

        public string ClientValidationFunction
        {
            get { return this.ViewState.Get<string>("ClientValidationFunction", string.Empty); }
            set { this.ViewState.Set<string>("ClientValidationFunction", value); }
        }
        protected override bool EvaluateIsValid()
        {
            string value = GetControlValidationValue(ControlToValidate);
            SequencePage page = this.Page as SequencePage;
            // Pages that are not SequencePage, and validators with no MemberName, always pass.
            if (page == null)
                return true;
            var memberName = MemberName;
            if (string.IsNullOrEmpty(memberName))
                return true;

            Validator validator = null;

            // A workflow element designer host is preferred; only when there is none does the code
            // build a validator from the component designer's component.
            var workflowElementDesignerHost = page.GetService<IWorkflowElementDesignerHost>();
            if (workflowElementDesignerHost != null)
            {
                validator = workflowElementDesignerHost.Validator;
            }
            else
            {
                var designerHost = page.GetService<IComponentDesignerHost>();
                if (designerHost != null)
                {
                    try
                    {
                        // A failure here leaves validator null, so the input is treated as valid
                        // instead of raising an error.
                        validator = Validator.GetValidator(designerHost.Designer.Component, page);
                    }
                    catch
                    {

                    }
                }
                
            }

            if (validator == null)
                return true;
                
            // The context gets a fresh error collection, so errors from other validations do not
            // affect this result.
            var context = new ValidationContext(page, new ValidationErrorCollection());
            // Only validate the specific property value
            context.Options.IsRecursive = false;

            // Only the first error is reported; its text replaces ErrorMessage unless
            // UseStaticErrorMessage keeps the configured message.
            validator.ValidateMember(memberName, value, context);
            if (context.Errors.Count > 0)
            {
                if (!UseStaticErrorMessage)
                    ErrorMessage = context.Errors[0].ErrorText;
                
                return false;
            }
            return true;            
        }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            string functionName = this.ClientValidationFunction;
            // On the client, the validator runs the CustomValidator evaluation routine from the
            // ASP.NET validation script.
            writer.AddAttribute("evaluationfunction", "CustomValidatorEvaluateIsValid", false);
            if (functionName.Length > 0)
            {
                // validateemptytext makes the client function run even when the input is empty;
                // without a function name, neither this attribute nor clientvalidationfunction is
                // written.
                writer.AddAttribute("clientvalidationfunction", functionName, true);                
                writer.AddAttribute("validateemptytext", "true", false);
            }
        }


    }
}
