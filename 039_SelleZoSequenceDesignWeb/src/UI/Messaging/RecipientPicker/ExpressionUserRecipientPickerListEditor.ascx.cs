/*
 * Edits the expression that selects recipients. It uses an auto-posting textbox and a button that
 * opens a workflow expression wizard in a modal dialog. The wizard options point at the textbox's
 * client ID. When the text changes, a postback runs page validation. Only non-empty text is stored
 * as the list's Expression and marks the editor as changed. The required-field validator has no
 * display and no client script. OnPreRender turns a failed validation into a browser alert and
 * refocuses the textbox. CreateValidationControls reads the textbox ID, so CreateListValueControls
 * must run before it.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Messaging;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
    public class ExpressionUserRecipientPickerListEditor : RecipientPickerListSourceEditor
    {
        private static readonly string expressionWizardTitle = "User Expression";
        private static readonly Type supportedListType = typeof(ExpressionUserRecipientPickerList);
        private Label expressionLabel;
        private TextBox expressionTextBox;
        private RequiredFieldValidator expressionRequiredValidator;
        private Button expressionButton;

        /// <summary>
        /// Gets the expression wizard title.
        /// </summary>
        protected virtual string ExpressionWizardTitle
        {
            // Derived editors override this property to give the wizard their own heading.
            get { return ExpressionUserRecipientPickerListEditor.expressionWizardTitle; }
        }

        internal override Type SupportedListType
        {
            get { return ExpressionUserRecipientPickerListEditor.supportedListType; }
        }

        /// <summary>
        /// Called on prerender.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Returns null when the page is not a WorkflowPage, and that null is passed on
            // unchanged to build the button's client click.
            WorkflowExpressionWizardOptions wizardOptions = this.CreateExpressionWizardOptions();
            ScriptManager script = ScriptManager.GetCurrent(this.Page);
            
            this.expressionButton.OnClientClick = UIExtensions.GetShowModalDialogReference(script, wizardOptions);
            // IsValid is false only after a validation pass found the textbox empty. Since the
            // validator renders nothing, this alert is the only place its message appears.
            if (!this.expressionRequiredValidator.IsValid)
            {
                // The validator's ErrorMessage is placed inside a JavaScript alert literal and
                // registered as a startup script under the key "msg".
                ScriptManager.RegisterStartupScript(this,
                 this.GetType(), "msg", string.Format("alert('{0}');", this.expressionRequiredValidator.ErrorMessage), true);
                this.expressionTextBox.Focus();
            }
        }

        protected override void Initialize(RecipientPickerList list)
        {
            // Lists given to this editor or its derived editors must be
            // ExpressionRecipientPickerList instances, or this cast throws.
            var recipientList = (ExpressionRecipientPickerList)list;
            // A null expression shows as an empty textbox. Any other value shows its ToString
            // text.
            this.expressionTextBox.Text = recipientList.Expression == null ? string.Empty : recipientList.Expression.ToString();
            this.expressionTextBox.Focus();
            base.Initialize(list);
        }

        protected override void CreateListValueControls()
        {
            this.expressionLabel = new Label();
            this.expressionLabel.ID = "ExpressionLabel";
            this.expressionLabel.Text = "Expression:";
            this.expressionLabel.SkinID = "SecondaryInstruction";
            this.Controls.Add(this.expressionLabel);

            // The textbox and the wizard button share this div, so they are laid out together
            // beneath the label.
            var expDiv = new HtmlGenericControl("div");
            this.Controls.Add(expDiv);

            this.expressionTextBox = new TextBox();
            this.expressionTextBox.ID = "ExpressionTextBox";
            this.expressionTextBox.Width = Unit.Pixel(175);
            // With AutoPostBack, editing the text, whether typed or filled by the wizard, posts
            // back and raises TextChanged.
            this.expressionTextBox.AutoPostBack = true;
            this.expressionTextBox.TextChanged += new EventHandler(this.OnExpressionTextBoxTextChanged);
            this.expressionTextBox.ValidationGroup = "ExpressionNeeded";
            expDiv.Controls.Add(this.expressionTextBox);

            this.expressionButton = new Button();
            this.expressionButton.ID = "ExpressionEditorButton";
            this.expressionButton.Style.Add("margin-left", "5px");
            this.expressionButton.SkinID = "3DotsButton";
            // The button only opens the client-side dialog, so it skips server validation.
            this.expressionButton.CausesValidation = false;
            expDiv.Controls.Add(this.expressionButton);
        }

        protected override void CreateValidationControls()
        {
            base.CreateValidationControls();

            this.expressionRequiredValidator = new RequiredFieldValidator();
            // Depends on expressionTextBox already existing with its ID set, which
            // CreateListValueControls does.
            this.expressionRequiredValidator.ControlToValidate = this.expressionTextBox.ID;
            this.expressionRequiredValidator.Display = ValidatorDisplay.None;
            this.expressionRequiredValidator.ErrorMessage = "An expression is required";
            // With client script off and Display set to None, validation happens only on the
            // server. The result surfaces only through the alert in OnPreRender.
            this.expressionRequiredValidator.EnableClientScript = false;
            this.Controls.Add(this.expressionRequiredValidator);
        }

        private WorkflowExpressionWizardOptions CreateExpressionWizardOptions()
        {
            // Stays null when the control is not hosted on a WorkflowPage, because the wizard
            // options need that page's Workflow.
            WorkflowExpressionWizardOptions options = null; 
            WorkflowPage page = this.Page as WorkflowPage;

            if (page != null)
            {
                options = new WorkflowExpressionWizardOptions(this, page.Workflow);
                options.PageTitle = "Recipient List";
                options.WizardTitle = this.ExpressionWizardTitle;
                // Ties the dialog to the textbox by its rendered client ID.
                options.ClientValueControl = this.expressionTextBox.ClientID;
                // Requests the expression in the Object format of SqExpressionFormat.
                options.ExpressionFormat = SelleZo.Sequence.Expressions.SqExpressionFormat.Object;
                options.CancelPostBack = false;
            }

            return options;
        }

        private void OnExpressionTextBoxTextChanged(object sender, EventArgs e)
        {
            // Validation must run before IsValid is read below. Without it, IsValid does not
            // reflect the posted text.
            this.Page.Validate();

            ExpressionRecipientPickerList recipientList = (ExpressionRecipientPickerList)this.PickerList;
            // Clearing the textbox leaves the list's previous Expression unchanged and sets no
            // change flag. Only the alert fires later.
            if (this.expressionRequiredValidator.IsValid)
            {
                recipientList.Expression = this.expressionTextBox.Text;
                this.hasChanges = true;
            }
        }
    }
}
