/*
 * Base recipient editor that edits an expression through an ExpressionPickerTextBox, backed by a
 * required-field validator and an expression validator. Designer properties forward to the picker
 * and, where both have the setting, also to the expression validator, so the parse format and type
 * stay in step. The picker's runtime lookup and the validator's parse context both receive the
 * hosting page's workflow Activity as their only argument, and EnsureActivity finds it lazily.
 * SetRecipient restores posted text and arms Validate, which runs only the expression validator.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Forms.Web.UI.Controls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public abstract class ExpressionRecipientEditor : RecipientEditor
    {
        private ExpressionPickerTextBox expressionPickerTextBox;
        private ExpressionTextBoxValidator expressionPickerTextBoxExpressionValidator;

        /// <summary>
        /// Cached workflow element of the hosting page. It stays null while the page is not a
        /// WorkflowElementPage of Activity.
        /// </summary>
        private Activity activity;
        /// <summary>
        /// Set by SetRecipient when posted text was restored; until then Validate does nothing.
        /// </summary>
        private bool shouldValidate = false;

        #region Designer properties

        /// <summary>
        /// Reads the parsed ExpressionValue but writes the expression's string form into Text; a
        /// null value clears the text.
        /// </summary>
        public SqExpression Expression
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBox.ExpressionValue;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBox.Text = value != null ? value.ToString() : null;
            }
        }

        public string ExpressionPageTitle
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBox.ExpressionPageTitle;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBox.ExpressionPageTitle = value;
            }
        }

        public string ExpressionWizardTitle
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBox.ExpressionWizardTitle;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBox.ExpressionWizardTitle = value;
            }
        }

        /// <summary>
        /// Set on both the picker and the validator, so the text is checked against the same CLR
        /// type the picker edits.
        /// </summary>
        public string ExpressionClrType
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBox.ExpressionClrType;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBox.ExpressionClrType = value;
                expressionPickerTextBoxExpressionValidator.ExpressionClrType = value;
            }
        }

        /// <summary>
        /// A null value clears the picker's type but leaves the validator's type as it was.
        /// </summary>
        public TypeCode? ExpressionType
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBox.ExpressionType;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBox.ExpressionType = value;

                if (value.HasValue)
                    expressionPickerTextBoxExpressionValidator.ExpressionType = value.Value;
            }
        }

        public SqExpressionFormat ExpressionFormat
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBox.ExpressionFormat;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBox.ExpressionFormat = value;
                expressionPickerTextBoxExpressionValidator.ExpressionFormat = value;
            }
        }

        public string ExpressionErrorMessage
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBoxExpressionValidator.ErrorMessage;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBoxExpressionValidator.ErrorMessage = value;
            }
        }

        /// <summary>
        /// No EnsureChildControls here, so the picker must already exist, as it does when a
        /// subclass sets this after the base CreateChildControls.
        /// </summary>
        public string EmptyMessage
        {
            get
            {
                return expressionPickerTextBox.EmptyMessage;
            }
            set
            {
                expressionPickerTextBox.EmptyMessage = value;
            }
        }

        #endregion

        public override string OnClientFocus
        {
            get
            {
                EnsureChildControls();
                return expressionPickerTextBox.ClientEvents.OnFocus;
            }
            set
            {
                EnsureChildControls();
                expressionPickerTextBox.ClientEvents.OnFocus = value;
            }
        }

        public event EventHandler TextChanged
        {
            add
            {
                EnsureChildControls();
                expressionPickerTextBox.TextChanged += value;
            }
            remove
            {
                EnsureChildControls();
                expressionPickerTextBox.TextChanged -= value;
            }
        }

        /// <summary>
        /// Once an activity is found it is kept for later calls. If the page is not a
        /// WorkflowElementPage of Activity, the field stays null and the next call tries again.
        /// </summary>
        private void EnsureActivity()
        {
            if (activity == null)
            {
                WorkflowElementPage<Activity> workflowElementPage = SequencePage as WorkflowElementPage<Activity>;
                if (workflowElementPage != null) this.activity = workflowElementPage.Host.WorkflowElement;
            }
        }

        #region "Creating Child Controls"

        /// <summary>
        /// Builds the picker and both validators. Subclasses call this first and then override
        /// defaults such as EmptyMessage and ExpressionType through the properties.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            expressionPickerTextBox = new ExpressionPickerTextBox
                {
                    ID = "ExpressionPickerTextBox",
                    ShowButton = true,
                    ButtonsPosition = InputButtonsPosition.Right,
                    Skin = "ExpressionPickerTextArea",
                    TextMode = InputMode.MultiLine,
                    ExpressionFormat = SqExpressionFormat.String,
                    Width = Unit.Percentage(100),
                    ExpressionPageTitle = "Expression Recipient",
                    ExpressionWizardTitle = "Expression Recipient",
                    ValidateOnExpressionWizardClose = true,
                    EmptyMessage = "Add an Expression"
                };

            expressionPickerTextBox.RetrieveRuntime += OnRetrieveRuntime;

            // Checks the text as a String-format expression without type conversion. With
            // ValidateEmptyExpression off, empty text is left to the required validator below.
            expressionPickerTextBoxExpressionValidator = new ExpressionTextBoxValidator()
            {
                ID = "ExpressionPickerTextBoxExpressionValidator",
                ControlToValidate = "ExpressionPickerTextBox",
                DisableTypeConvert = true,
                ValidateEmptyExpression = false,
                ExpressionFormat = SqExpressionFormat.String,
                SetFocusOnError = true,
                Display = ValidatorDisplay.None
            };

            expressionPickerTextBoxExpressionValidator.ParseContextCreating += OnParseContextCreating;

            // ControlToValidate on both validators must equal the picker ID above.
            RequiredFieldValidator requiredFieldValidator = new RequiredFieldValidator()
            {
                ID = "ExpressionPickerTextBoxRequiredFieldValidator",
                ControlToValidate = "ExpressionPickerTextBox",
                SetFocusOnError = true,
                ErrorMessage = "Recipient is required.",
                Display = ValidatorDisplay.None
            };

            Controls.Add(expressionPickerTextBox);
            Controls.Add(requiredFieldValidator);
            Controls.Add(expressionPickerTextBoxExpressionValidator);
        }

        #endregion

        /// <summary>
        /// Requires a ScriptManager on the page.
        /// </summary>
        public override void Focus()
        {
            base.Focus();
            ScriptManager.GetCurrent(Page).SetFocus(expressionPickerTextBox);
        }

        /// <summary>
        /// Posted text overrides whatever a subclass has just loaded, so a redisplay shows the
        /// user's input. Posted text that is empty or absent leaves the loaded expression in place
        /// and keeps validation off.
        /// </summary>
        public override void SetRecipient(Recipient recipient)
        {
            EnsureChildControls();
            // If there is an error when validating the destination step then we need to restore the textbox values
            string value = Page.Request.Form[expressionPickerTextBox.UniqueID];

            if (!string.IsNullOrEmpty(value))
            {
                expressionPickerTextBox.Text = value;
                shouldValidate = true;
            }
        }

        #region "Events"

        /// <summary>
        /// Supplies the activity as the validator's parse argument. EnsureChildControls comes first
        /// because the validator field is created there.
        /// </summary>
        private void OnParseContextCreating(object sender, EventArgs e)
        {
            EnsureChildControls();
            EnsureActivity();
            this.expressionPickerTextBoxExpressionValidator.ParseArguments = new Object[] { this.activity };
        }

        /// <summary>
        /// Gives the picker the same single argument at runtime; the array holds null when no
        /// activity was found.
        /// </summary>
        private void OnRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            EnsureActivity();
            e.RuntimeArguments = new Object[] { this.activity };
        }
        #endregion

        /// <summary>
        /// Runs only the expression validator, and only after SetRecipient has restored non-empty
        /// posted text. For example, a first load with nothing posted skips it.
        /// </summary>
        public override void Validate()
        {
            if (shouldValidate && !string.IsNullOrEmpty(expressionPickerTextBox.Text))
                expressionPickerTextBoxExpressionValidator.Validate();
        }
    }
}
