/*
 * Edits a predefined recipient list for a workflow's recipient picker. It builds a label, a
 * read-only multi-line box, a button and a hidden field, and keeps the working selection in view
 * state. Initialize copies the list's recipients in. The button opens a modal selection wizard
 * whose client callback writes the dialog's result into the hidden field. On the next postback the
 * field's change event decodes that value as a Base64 binary-serialized recipient list filtered by
 * a type binder, replaces the picker list's recipients and flags changes, and OnPreRender then
 * rebuilds the dialog link, raises the required-field alert and fills the box with names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
    public class PredefinedUserRecipientsPickerListEditor : RecipientPickerListSourceEditor
    {
        private static readonly Type supportListType = typeof(PredefinedUserRecipientsPickerList);
        private Label selectedRecipientLabel;
        private TextBox selectedRecipientTextBox;
        private Button selectRecipientButton;
        private RequiredFieldValidator recipientsRequiredValidator;
        private HiddenField selectedRecipientsHiddenField;
        /// <summary>
        /// Set by Initialize and not cleared here, so for the rest of that request the
        /// failed-validation alert in OnPreRender is suppressed.
        /// </summary>
        private bool initializing;

        /// <summary>
        /// Working selection, kept in the control's ViewState under "Recipients" so it lasts across
        /// postbacks; it is also handed to the dialog and shown as names in the text box.
        /// </summary>
        private List<Recipient> Recipients
        {
            get { return this.ViewState.Get<List<Recipient>>("Recipients"); }
            set { this.ViewState.Set<List<Recipient>>("Recipients", value); }
        }

        protected virtual string RecipientLabelText
        {
            get { return "Users:"; }
        }

        /// <summary>
        /// Virtual so a derived editor can pick another recipient kind; its enum name becomes the
        /// dialog URL's recipientType value.
        /// </summary>
        internal virtual RecipientPickerListSelector.RecipientType RecipientType
        {
            get { return RecipientPickerListSelector.RecipientType.User; }
        }

        internal override Type SupportedListType
        {
            get { return PredefinedUserRecipientsPickerListEditor.supportListType; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            var wizardOptions = 
                new RecipientPickerListSelectionWizardOptions(this);
            ScriptManager script = 
                ScriptManager.GetCurrent(this.Page);

            // The click script is rebuilt on every render because it carries the current selection
            // and the hidden field's client ID.
            this.selectRecipientButton.OnClientClick =
                UIExtensions.GetShowModalDialogReference(script, wizardOptions);

            // EnableClientScript is off and Display is None, so the server-side result only
            // reaches the user through this alert.
            if (!this.initializing && !this.recipientsRequiredValidator.IsValid)
            {
                ScriptManager.RegisterStartupScript(this,
                 this.GetType(), "msg", string.Format("alert('{0}');", this.recipientsRequiredValidator.ErrorMessage), true);
                this.selectRecipientButton.Focus();
            }

            if (this.Recipients != null && this.Recipients.Count > 0)
            {
                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < this.Recipients.Count; i++)
                    builder.AppendFormat("{0} ,", this.Recipients[i].Name);

                // Each name is followed by " ,", so the last two characters are dropped: names
                // "Ann" and "Bo" give "Ann ,Bo ," and then "Ann ,Bo".
                builder.Remove(builder.Length - 2, 2);
                selectedRecipientTextBox.Text = builder.ToString();
            }
            else
            {
                this.selectedRecipientTextBox.Text = string.Empty;
            }
        }

        protected override void CreateListValueControls()
        {
            this.selectedRecipientLabel = new Label();
            this.selectedRecipientLabel.ID = "SelectedRecipientsLabel";
            this.selectedRecipientLabel.Text = this.RecipientLabelText;
            this.selectedRecipientLabel.SkinID = "SecondaryInstruction";
            this.Controls.Add(this.selectedRecipientLabel);

            this.selectedRecipientTextBox = new TextBox();
            this.selectedRecipientTextBox.ID = "SelectedRecipientsTextBox";
            this.selectedRecipientTextBox.TextMode = TextBoxMode.MultiLine;
            this.selectedRecipientTextBox.Rows = 10;
            this.selectedRecipientTextBox.Width = Unit.Pixel(211);
            this.selectedRecipientTextBox.AutoPostBack = false;
            this.selectedRecipientTextBox.ReadOnly = true;
            this.Controls.Add(this.selectedRecipientTextBox);

            this.selectRecipientButton = new Button();
            this.selectRecipientButton.ID = "SelectRecipientsButton";
            this.selectRecipientButton.Style.Add("margin-left", "5px");
            this.selectRecipientButton.SkinID = "3DotsButton";
            this.Controls.Add(this.selectRecipientButton);

            this.selectedRecipientsHiddenField = new HiddenField();
            this.selectedRecipientsHiddenField.ID = "SelectedRecipientsHidden";
            // The hidden field is the only path back from the dialog; its ValueChanged fires on a
            // postback whose posted value differs from the previous one.
            this.selectedRecipientsHiddenField.ValueChanged += this.OnSelectedRecipientsHiddenFieldValueChanged;
            this.Controls.Add(this.selectedRecipientsHiddenField);        
        }

        protected override void CreateValidationControls()
        {
            base.CreateValidationControls();

            this.recipientsRequiredValidator = new RequiredFieldValidator();
            // Validates the displayed names box, which OnPreRender empties when no recipients are
            // held, so an empty selection fails.
            this.recipientsRequiredValidator.ControlToValidate = this.selectedRecipientTextBox.ID;
            this.recipientsRequiredValidator.Display = ValidatorDisplay.None;
            this.recipientsRequiredValidator.ErrorMessage = "Recipients are required";
            this.recipientsRequiredValidator.EnableClientScript = false;
            this.Controls.Add(this.recipientsRequiredValidator);
        }

        protected override void Initialize(RecipientPickerList list)
        {
            this.initializing = true;
            PredefinedUserRecipientsPickerList predefinedList = (PredefinedUserRecipientsPickerList)list;
            // ToList makes a separate copy, so edits to the working selection leave the picker
            // list's collection untouched until it is refilled.
            this.Recipients = predefinedList.Recipients.ToList();

            this.selectRecipientButton.Focus();
            base.Initialize(list);

        }

        /// <summary>
        /// Clears and refills the picker list's existing collection instead of swapping in a new
        /// one; OnRefreshRecipientsFromModal does the same steps inline.
        /// </summary>
        protected virtual void CopyRecipientsToList(List<Recipient> recipients)
        {
            PredefinedUserRecipientsPickerList predefinedList = (PredefinedUserRecipientsPickerList)this.PickerList;

            predefinedList.Recipients.Clear();

            for (int i = 0; i < recipients.Count; i++)
                predefinedList.Recipients.Add(recipients[i]);
        }

        private void OnSelectedRecipientsHiddenFieldValueChanged(object sender, EventArgs e)
        {
            this.OnRefreshRecipientsFromModal();
        }

        private void OnRefreshRecipientsFromModal()
        {
            // An empty field value gives a zero-length array, which is read as "no recipients"
            // rather than deserialized.
            byte[] bytes = Convert.FromBase64String(this.selectedRecipientsHiddenField.Value);

            if (bytes.Length != 0)
            {
                List<Recipient> recipients;

                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder checks every type named in the stream before it is created; a
                    // refused type throws SerializationException out of Deserialize.
                    formatter.Binder = new RecipientsBinder();
                    recipients = (List<Recipient>)formatter.Deserialize(stream);
                    this.Recipients = recipients;
                }
            }
            else
            {
                this.Recipients = new List<Recipient>();
            }

            PredefinedUserRecipientsPickerList predefinedList = (PredefinedUserRecipientsPickerList)this.PickerList;

            predefinedList.Recipients.Clear();

            for (int i = 0; i < this.Recipients.Count; i++)
                predefinedList.Recipients.Add(this.Recipients[i]);

            // The hasChanges flag is set even when the decoded list matches the old one.
            this.hasChanges = true;
        }

        private sealed class RecipientPickerListSelectionWizardOptions : ShowModalDialogOptions
        {
            private static readonly System.Web.UI.WebControls.Unit height = System.Web.UI.WebControls.Unit.Pixel(550);
            private static readonly System.Web.UI.WebControls.Unit width = System.Web.UI.WebControls.Unit.Pixel(665);
            /// <summary>
            /// Doubled braces escape string.Format. The callback ignores a missing, empty or -1
            /// result and otherwise writes it into the hidden field, which posts with the next
            /// submit.
            /// </summary>
            private static readonly string callbackFunction = "function(args) {{ if(!args || args == -1) {{ return; }} document.getElementById('{0}').value = args;}}";
            private static readonly string url = "~/Web/UI/Messaging/RecipientPicker/RecipientPickerListSelectionWizard.aspx?recipientType={0}&workflowId={1}";

            internal RecipientPickerListSelectionWizardOptions(PredefinedUserRecipientsPickerListEditor owner, string query)
                : base(owner, query)
            {
            }

            internal RecipientPickerListSelectionWizardOptions(PredefinedUserRecipientsPickerListEditor owner)
                : base(owner)
            {
                // The naming container is taken to be a workflow designer view; its workflow
                // element Id fills the workflowId query value.
                var workflowDesigner = owner.NamingContainer as WorkflowElementDesignerView<Workflow>;

                this.Width = RecipientPickerListSelectionWizardOptions.width;
                this.Height = RecipientPickerListSelectionWizardOptions.height;
                // For this class the result is
                // "…SelectionWizard.aspx?recipientType=User&workflowId=" followed by the element
                // Id.
                this.Url = string.Format(RecipientPickerListSelectionWizardOptions.url, owner.RecipientType.ToString(), workflowDesigner.Host.WorkflowElement.Id);
                this.Object = owner.Recipients;
                this.ClientCallback = string.Format(callbackFunction, owner.selectedRecipientsHiddenField.ClientID);
            }
        }

        /// <summary>
        /// Binds only the types the selection dialog writes the recipients with: the program's own (the recipients,
        /// the list they belong to and its property bag), generic collections of admitted types (the bag's values are
        /// objects), primitives, strings, Guids and the bag's string comparer; any other type is refused.
        /// </summary>
        private sealed class RecipientsBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is false, so a type that cannot be resolved comes back as null and
                // is refused with the same exception.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                // Generic arguments are checked before the assembly test, so even one of the
                // program's own generic types is refused if any argument is not admitted.
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                    return false;
                if (type.Assembly.GetName().Name.StartsWith("SelleZo.", StringComparison.Ordinal))
                    return true;
                // Example: Dictionary<string, object> passes because string and object are
                // admitted and its namespace is System.Collections.Generic. Recipient[] is judged
                // by Recipient alone.
                if (type.IsGenericType)
                    return type.Namespace == "System.Collections.Generic";
                return type.IsPrimitive || type == typeof(object) || type == typeof(string) || type == typeof(Guid) || typeof(StringComparer).IsAssignableFrom(type);
            }
        }
    }
}
