/*
 * Edits the target-activity expression of a goto activity through a text box and a modal
 * expression wizard. Each request hooks the validator's parse-context event so the text is parsed
 * with the hosted element as argument. The first render fills the box and builds the wizard button
 * script, copying format and type from the validator so both agree. SaveTo turns the box text into
 * an object expression.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ActivityModel;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Goto
{
    public partial class GotoActivityDetails : ActivityDesignerView
    {
        public override void SaveTo(Activity workflowElement)
        {
            var gotoActivity = (GotoActivity) workflowElement;
            // The text is converted unconditionally, so an empty box is still saved as an
            // expression.
            gotoActivity.TargetActivity = SqExpression.Object(TargetActivityTextBox.Text);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Subscribed on every load because event handlers are not kept across postbacks.
            this.TargetExpressionTextBoxValidator.ParseContextCreating +=
                this.OnTargetExpressionTextBoxValidatorParseContextCreating;
        }

        protected override void OnPreRender(EventArgs e)
        {
            Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

            if (!this.Initialized)
            {
                var activity = (GotoActivity) Host.WorkflowElement;
                // A goto with no target leaves the box empty.
                TargetActivityTextBox.Text = activity.TargetActivity?.ToString();

                // The cast requires the goto's direct parent to be the Workflow and throws
                // otherwise.
                var options = new WorkflowExpressionWizardOptions(Page, (Workflow) activity.Parent, activity)
                {
                    PageTitle = "Target Activity",
                    WizardTitle = "Target Activity",
                    ClientValueControl = TargetActivityTextBox.ClientID,
                    ExpressionFormat = TargetExpressionTextBoxValidator.ExpressionFormat,
                    ExpressionClrType = TargetExpressionTextBoxValidator.ExpressionClrType,
                    DisableTypeConvert = TargetExpressionTextBoxValidator.DisableTypeConvert,
                };

                TargetActivityButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), options);
                Initialized = true;
            }

            // The base pre-render runs last, after the controls have been initialized.
            base.OnPreRender(e);
        }

        private void OnTargetExpressionTextBoxValidatorParseContextCreating(object sender, EventArgs e)
        {
            TargetExpressionTextBoxValidator.ParseArguments = new object[] {Host.WorkflowElement};
        }
    }
}
