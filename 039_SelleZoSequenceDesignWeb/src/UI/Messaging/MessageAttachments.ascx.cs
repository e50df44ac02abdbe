/*
 * Edits a message's attachment list in a grid, keeping a working copy in ViewState that is seeded
 * from the message on first access and written back only by SaveTo. On each request, OnLoad first
 * pulls the grid's expression text and any data source returned by the dialog into the copy. Row
 * and button events then change the copy, and OnPreRender rebinds the grid from it. Expression
 * attachments open the expression wizard; dynamic-method attachments open
 * MessageAttachmentDataSourceWizard, whose result comes back through the hidden field.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Dynamic.Data;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Web.Utility;

    public class MessageAttachments : MessageDesignerView
    {
        protected UpdatePanel attachmentUpdatePanel;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView attachmentGridView;
        protected LinkButton addAttachmentButton;
        protected HtmlTableRow compressFileRow;
        protected CheckBox compressFileCheckBox;
        protected Label Label1;
        protected TextBox compressedFileNameTextBox;
        protected CustomValidator FileNameRequiredValidator;
        /// <summary>
        /// Receives index,payload from the data source wizard's client callback; SaveListAttachment
        /// consumes and clears it on the next postback.
        /// </summary>
        protected HtmlInputHidden attValueHidden;

        /// <summary>
        /// Working copy of the attachments; edits stay here until SaveTo copies them to the
        /// message.
        /// </summary>
        protected List<MessageAttachment> AttachmentCollection
        {
            get
            {
                EnsureAttachments();
                return this.ViewState.Get<List<MessageAttachment>>("AttachmentCollection");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Before the first render there is no grid state to read back, so values are collected
            // only after OnPreRender has set Initialized.
            if (Initialized)
            {
                SaveListAttachment();
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.attachmentGridView.RowDataBound += OnAttachmentGridRowDataBound;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The message's compression settings are copied into the controls only on the first
            // render; after that the posted control values are kept.
            if (!Initialized)
            {
                this.compressedFileNameTextBox.Text = this.Message.CompressedFileName;
                this.compressFileCheckBox.Checked = this.Message.CompressAttachments;
                Initialized = true;
            }

            this.RegisterControlOnClient(this.compressedFileNameTextBox);
            this.RegisterControlOnClient(this.attValueHidden);
            this.RegisterControlOnClient(this.compressFileCheckBox);
            this.RegisterControlOnClient(this.FileNameRequiredValidator);

            // Rebinding on every render shows the changes that add, remove and type-change events
            // made during this request.
            this.attachmentGridView.DataSource = this.AttachmentCollection;
            this.attachmentGridView.DataBind();

            // With no attachments the compression row is disabled and its checkbox cleared, so
            // SaveTo stores compression off with an empty file name.
            this.compressFileRow.Disabled = AttachmentCollection.Count == 0;

            if (this.compressFileRow.Disabled)
            {
                this.compressFileCheckBox.Checked = false;
            }

            this.compressedFileNameTextBox.Enabled = this.compressFileCheckBox.Checked;

            ScriptManager.RegisterClientScriptInclude(
                this,
                this.GetType(),
                "MessageAttachments",
                UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Messaging/MessageAttachments.js"));
        }

        protected void OnAttachmentGridRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                MessageAttachment attachmentItem = (MessageAttachment)e.Row.DataItem;

                var attachmentTypeDropDown = e.Row.FindControl<DropDownList>("attachmentTypeDropDown");
                var attachmentValueTextBox = e.Row.FindControl<TextBox>("attachmentValueTextBox");
                var attachmentValueButton = e.Row.FindControl<Button>("valueExpressionButton");
                var deleteButton = e.Row.FindControl<ImageButton>("deleteButton");

                // "1" marks an expression attachment and "2" a dynamic-method attachment, matching
                // OnAttachmentTypeChanged.
                attachmentTypeDropDown.SelectedValue = attachmentItem is ExpressionMessageAttachment ? "1" : "2";
                // Values are edited only through the dialogs, so the text box is read-only on the
                // client.
                attachmentValueTextBox.Attributes.Add("readonly", "readonly");

                // The item's position in the collection serves both as the delete argument and as
                // the index query value passed to the data source wizard, which echoes it back so
                // the result reaches the right item.
                string currentIndex = AttachmentCollection.LastIndexOf(attachmentItem).ToString();
                deleteButton.CommandArgument = currentIndex;

                if (attachmentItem is ExpressionMessageAttachment)
                {
                    if (((ExpressionMessageAttachment)attachmentItem).Expression != null)
                    {
                        attachmentValueTextBox.Text = ((ExpressionMessageAttachment)attachmentItem).Expression.ToString();
                    }

                    var options = new WorkflowExpressionWizardOptions(this.attachmentUpdatePanel, this.Activity.Workflow, this.Activity);
                    options.Url = "~/Web/UI/Messaging/MessageAttachmentExpressionWizard.aspx";
                    options.CancelPostBack = false;
                    options.PageTitle = "Message Activity Wizard";
                    options.WizardTitle = "Edit Message Attachment";
                    options.ExpressionFormat = SqExpressionFormat.String;
                    options.ValidateOnClose = true;
                    options.ValidateEmptyExpression = true;
                    // The wizard writes its result into this row's text box, and
                    // SaveListAttachment parses it back into the expression on the next postback.
                    options.ClientValueControl = attachmentValueTextBox.ClientID;
                    options.ExpressionType = TypeCode.Object;

                    attachmentValueButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(this.Page), options);
                }
                else
                {
                    if (((DynamicMethodMessageAttachment)attachmentItem).MethodDataSource != null)
                    {
                        attachmentValueTextBox.Text = ((DynamicMethodMessageAttachment)attachmentItem).MethodDataSource.Method.Signature;
                    }

                    ShowModalDialogOptions options = new ShowModalDialogOptions(this.attachmentUpdatePanel);
                    options.CancelPostBack = false;
                    options.Object = attachmentItem;
                    options.Width = Unit.Pixel(870);
                    options.Height = Unit.Pixel(600);

                    options.Url =
                            string.Format(
                                "~/Web/UI/Messaging/MessageAttachmentDataSourceWizard.aspx?workflowId={0}&activityId={1}&index={2}",
                                this.Activity.Workflow.Id,
                                this.Activity.Id,
                                currentIndex);

                    // A result of -1 signals a cancelled dialog; any other result is stored in the
                    // hidden field for SaveListAttachment.
                    options.ClientCallback = "function(args){if(args == -1) return; attValueHidden.value = args;  }";

                    attachmentValueButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(this.Page), options);
                }
            }
        }

        protected void OnAttachmentRowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Remove")
            {
                int index;
                // The index comes from the delete button's CommandArgument set during row binding;
                // an item is removed only when that index is below Count.
                int.TryParse(e.CommandArgument.ToString(), out index);

                if (this.AttachmentCollection.Count > index)
                {
                    this.AttachmentCollection.RemoveAt(index);
                }
            }
        }

        protected void OnAddAttachmentClick(object sender, EventArgs e)
        {
            // New rows always start as expression attachments; the type dropdown can switch them.
            this.AttachmentCollection.Add(new ExpressionMessageAttachment());
        }

        protected void OnAttachmentTypeChanged(object sender, EventArgs e)
        {
            // Replacing the item discards its value: switching type yields an empty attachment of
            // the new kind at the same position.
            int rowIndex = (((DropDownList)sender).NamingContainer as GridViewRow).RowIndex;

            if (((DropDownList)sender).SelectedValue == "1")
            {
                AttachmentCollection[rowIndex] = new ExpressionMessageAttachment();
            }
            else
            {
                AttachmentCollection[rowIndex] = new DynamicMethodMessageAttachment();
            }
        }

        /// <summary>
        /// Does nothing before the view has rendered once, leaving the message untouched. Otherwise
        /// the message's attachments are replaced in order by the working copy. With compression
        /// on, an empty name becomes "attachment"; with compression off, the stored name is empty.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            if (Initialized)
            {
                Message message = this.GetMessage(workflowElement);

                message.Attachments.Clear();

                foreach (var item in this.AttachmentCollection)
                {
                    message.Attachments.Add(item);
                }

                message.CompressAttachments = this.compressFileCheckBox.Checked;

                String fileName = this.compressedFileNameTextBox.Text == string.Empty ?
                                        "attachment" : this.compressedFileNameTextBox.Text;

                message.CompressedFileName = message.CompressAttachments ? fileName : string.Empty;
            }
        }

        /// <summary>
        /// Fails only when compression is checked and the file name is empty; the error text ends
        /// with a newline.
        /// </summary>
        public override bool IsValid(out string errorMessage)
        {
            string errors = string.Empty;
            bool valid = true;

            if (Initialized && !CompressedFileIsValid())
            {
                errors = "-Compressed file name is required.\n";
                valid = false;
            }

            errorMessage = errors;
            return valid;
        }

        /// <summary>
        /// Grid rows and collection items share positions, so row i maps to item i. Only expression
        /// items take values from their text boxes; dynamic-method items change only through the
        /// hidden field.
        /// </summary>
        private void SaveListAttachment()
        {
            GridViewRow currentRow;
            MessageAttachment item;

            for (int index = 0; index < this.attachmentGridView.Rows.Count; index++)
            {
                item = this.AttachmentCollection[index];
                currentRow = this.attachmentGridView.Rows[index];

                if (item is ExpressionMessageAttachment)
                {
                    var exp = currentRow.FindControl<TextBox>("attachmentValueTextBox");
                    ((ExpressionMessageAttachment)item).Expression = SqExpression.Object(exp.Text);
                }
            }

            // A split count of 2 keeps everything after the first comma as the payload. The field
            // is cleared at once so the same result is not applied again on later postbacks.
            var process = attValueHidden.Value.Split(new char[] { ',' }, 2);
            attValueHidden.Value = string.Empty;

            int currIndex;

            // An empty field yields no number, so nothing is deserialized. Otherwise the payload
            // is unprotected under the purpose shared with the editor, deserialized, and assigned
            // only when the target is still a dynamic-method attachment.
            if (int.TryParse(process[0], out currIndex))
            {
                byte[] obj = MachineKey.Unprotect(Convert.FromBase64String(process[1]), DynamicMethodMessageAttachmentEditor.DataSourceProtectionPurpose);
                MethodDataSourceDefinition attItem = this.DeserializeObject<MethodDataSourceDefinition>(obj);
                MessageAttachment attachment = this.AttachmentCollection[currIndex];
                
                if (attItem != null && attachment != null)
                {
                    if (attachment is DynamicMethodMessageAttachment)
                    {
                        ((DynamicMethodMessageAttachment)attachment).MethodDataSource = attItem;
                    }
                }
            }
        }

        private bool CompressedFileIsValid()
        {
            return (!this.compressFileCheckBox.Checked || this.compressedFileNameTextBox.Text != "");
        }

        /// <summary>
        /// Copies the message's attachments into a new list once; a message whose attachment
        /// collection is null starts with an empty list.
        /// </summary>
        private void EnsureAttachments()
        {
            if (ViewState["AttachmentCollection"] == null)
            {
                List<MessageAttachment> attachments = this.Message.Attachments == null ?
                                                new List<MessageAttachment>() :
                                                this.Message.Attachments.ToList();

                ViewState.Set<List<MessageAttachment>>("AttachmentCollection", attachments);
            }
        }
    }
}
