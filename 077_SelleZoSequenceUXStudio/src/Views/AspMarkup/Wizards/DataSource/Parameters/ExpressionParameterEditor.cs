/*
 * Edits an ExpressionParameter through a text box and a button that opens an expression wizard in
 * a modal dialog. Initialize fills the text box from the parameter, and when the box posts back
 * its text is written to the parameter and OnParameterChange is raised. At each pre-render, the
 * button's client click is set to script that shows the wizard. That wizard is configured with the
 * workflow and activity behind the design surface page and told to place its result in the text
 * box by client ID.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    /// <summary>
    /// Edits a parameter whose value is given by an expression.
    /// </summary>
    [SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources", Justification = "Implements IDisposable")]
    public class ExpressionParameterEditor : StaticParameterEditor
    {
        private Label expressionLabel;

        private TextBox expressionTextBox;

        private Button expressionButton;

        protected override void OnPreRender(EventArgs e)
        {
            var wizardOptions = CreateExpressionWizardOptions();
            var scriptManager = ScriptManager.GetCurrent(Page);

            // The options are null when the page is not a design surface page or its root
            // component is not an Activity; they are passed on as they are.
            expressionButton.OnClientClick = scriptManager.GetShowModalDialogReference(wizardOptions);
        }

        protected internal override Parameter CreateParameter()
        {
            return new ExpressionParameter();
        }
        
        protected override void CreateParameterValueControls()
        {
            expressionLabel = new Label();
            expressionLabel.ID = "ExpressionLabel";
            expressionLabel.Text = "Expression:";
            expressionLabel.SkinID = "InputLabel";
            Controls.Add(expressionLabel);

            expressionTextBox = new TextBox();
            expressionTextBox.ID = "ExpressionTextBox";
            expressionTextBox.Width = Unit.Pixel(175);
            expressionTextBox.AutoPostBack = true;
            expressionTextBox.TextChanged += OnExpressionTextBoxTextChanged;
            Controls.Add(expressionTextBox);

            // The button has no server click handler; its behaviour comes only from the
            // OnClientClick set in OnPreRender.
            expressionButton = new Button();
            expressionButton.ID = "ExpressionEditorButton";
            expressionButton.Style.Add("margin-left", "5px");
            expressionButton.SkinID = "3DotsButton";
            Controls.Add(expressionButton);

            AddLineBreak();

            // Base controls follow the expression row's line break.
            base.CreateParameterValueControls();
        }

        protected override void Initialize(Parameter parameter)
        {
            // Throws InvalidCastException for any parameter that is not an ExpressionParameter;
            // the text box must exist before this runs.
            var expressionParameter = (ExpressionParameter) parameter;
            expressionTextBox.Text = expressionParameter.Expression;

            base.Initialize(parameter);
        }

        /// <summary>
        /// Creates an instance of the expression wizard options.
        /// </summary>
        /// <returns>The created wizard options.</returns>
        private WorkflowExpressionWizardOptions CreateExpressionWizardOptions()
        {
            // Stays null unless the page is a design surface page whose host root is an Activity.
            WorkflowExpressionWizardOptions options = null;

            var formDesignSurfacePage = Page as FormElementDesignSurfacePage;
            if (formDesignSurfacePage != null)
            {
                var activity = formDesignSurfacePage.Host.RootComponent as Activity;
                if (activity != null)
                {
                    // Ties the wizard to the root activity and its workflow, and names the text
                    // box's client ID as the field that receives the expression.
                    options = new WorkflowExpressionWizardOptions(this, activity.Workflow, activity)
                    {
                        PageTitle = "Parameter",
                        WizardTitle = "Parameter Expression",
                        ClientValueControl = expressionTextBox.ClientID,
                        ExpressionFormat = SqExpressionFormat.Object,
                        CancelPostBack = false
                    };
                }
            }

            return options;
        }

        private void OnExpressionTextBoxTextChanged(object sender, EventArgs e)
        {
            ((ExpressionParameter) Parameter).Expression = expressionTextBox.Text;
            OnParameterChange();
        }
    }
}
