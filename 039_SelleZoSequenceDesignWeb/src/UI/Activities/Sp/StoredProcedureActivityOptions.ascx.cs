/*
 * Edits a stored procedure activity's retry count, retry delay and command timeout on a designer
 * page. The numeric boxes are filled from the activity only while Initialized is false, and SaveTo
 * writes back only after that has happened. A custom validator checks the typed values against the
 * activity's own member validation and joins any error texts into its message.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Linq;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Sp
{
    public class StoredProcedureActivityOptions : ActivityDesignerView
    {
        protected RadNumericTextBox NumberOfRetriesTextBox;
        protected RequiredFieldValidator NumberOfRetriesRequired;
        protected RadNumericTextBox IntervalTextBox;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RadNumericTextBox TimeOutTextBox;
        protected CustomValidator SPActivityOptionsValidator;

        // +-----------------------------------------------------------------------------------------------------
        private StoredProcedureActivity SPActivity
        {
            get { return (StoredProcedureActivity)Host.WorkflowElement; }
        }

        // +-----------------------------------------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        // +-----------------------------------------------------------------------------------------------------
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Load values from the activity into the UI
            if (!Initialized)
            {
                NumberOfRetriesTextBox.Value = SPActivity.RetryCount;
                IntervalTextBox.Value = SPActivity.RetryDelay;
                TimeOutTextBox.Value = SPActivity.CommandTimeout;
                Initialized = true;
            }

            // All three boxes are capped at Int32.MaxValue, matching the int members they are
            // saved into.
            IntervalTextBox.MaxValue = NumberOfRetriesTextBox.MaxValue =
                TimeOutTextBox.MaxValue = Int32.MaxValue;

        } // OnPreRender()

        // +-----------------------------------------------------------------------------------------------------
        // +-----------------------------------------------------------------------------------------------------
        public override void SaveTo(Activity workflowElement)
        {
            // When this page never loaded the activity's values, the activity is left untouched,
            // including the base save.
            if (Initialized)
            {
                base.SaveTo(workflowElement);

                StoredProcedureActivity spActivity = workflowElement as StoredProcedureActivity;
                if (spActivity != null)
                {
                    int retryCount;
                    // Text that does not parse as an int leaves RetryCount and RetryDelay
                    // unchanged, while CommandTimeout takes the box's nullable Value directly, so
                    // an empty box saves null.
                    if (Int32.TryParse(NumberOfRetriesTextBox.Text, out retryCount))
                    {
                        spActivity.RetryCount = retryCount;
                    }

                    int retryDelay;
                    if (Int32.TryParse(IntervalTextBox.Text, out retryDelay))
                    {
                        spActivity.RetryDelay = retryDelay;
                    }

                    spActivity.CommandTimeout = (int?)TimeOutTextBox.Value;
                }
            }

        } // SaveTo()

        // +-----------------------------------------------------------------------------------------------------
        protected void SPActivityOptionsOnServerValidate(object source, ServerValidateEventArgs args)
        {

            args.IsValid = true;

            int retryCount;
            // Unparseable text is validated as 0 here, because TryParse leaves 0 on failure.
            Int32.TryParse(NumberOfRetriesTextBox.Text, out retryCount);

            int retryInterval;
            Int32.TryParse(IntervalTextBox.Text, out retryInterval);

            int? timeout = (int?)TimeOutTextBox.Value;

            //
            // Because we capture the values manually, we must do the validation manually as well
            //

            var sequencePage = (SequencePage)Page;
            var validationContext = new ValidationContext(this, new ValidationErrorCollection(false));
            validationContext.Options.IsRecursive = true;

            // Each member is checked by name against the candidate value typed in the box, not the
            // value currently stored on the activity.
            var validator = Validator.GetValidator(SPActivity, sequencePage);
            validator.ValidateMember("RetryCount", retryCount, validationContext);
            validator.ValidateMember("RetryDelay", retryInterval, validationContext);
            validator.ValidateMember("CommandTimeout", timeout, validationContext);

            if (validationContext.Errors.Count > 0)
            {
                args.IsValid = false;

                // Error texts are joined with a newline and "- " between them. E.g. errors A and B
                // give "A\n- B", with no marker before the first.
                SPActivityOptionsValidator.ErrorMessage =
                    string.Join("\n- ", validationContext.Errors.OfType<ValidationError>().Select(v => v.ErrorText));
            }

        } // SPActivityOptionsOnServerValidate()

    } // StoredProcedureActivityOptions

} // SelleZo.Sequence.Design.Web.UI.Activities.Sp
