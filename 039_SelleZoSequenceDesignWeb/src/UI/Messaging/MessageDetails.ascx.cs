/*
 * A workflow designer user control for editing one message: its subject, body, body format,
 * message template and per-recipient calculation, plus a use-template switch for rollback
 * messages. OnPreRender loads the stored message into the controls once, then on every request
 * registers client script and the expression wizard buttons. Postback handlers change the editor
 * mode and body text when the format or template switch changes. SaveTo writes the control values
 * back into the activity's message, filtering the body through SimpleGetSafeHtmlFragment, and
 * IsValid reports missing input. Format drop-down values: "1" is HTML with design preview, "3" is
 * HTML without preview, "2" is plain text.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using Data = SelleZo.Sequence.Data; // found before the SelleZo.Sequence.Design.Web.UI.Data namespace

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Expressions;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Client.Web.UI.Controls;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Design.Web.UI.Messaging;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Web.UI;
    using SelleZo.Sequence.Web.Utility;
    using Activity = SelleZo.Sequence.Activity;
    using Button = System.Web.UI.WebControls.Button;
    using TextBox = System.Web.UI.WebControls.TextBox;

    public partial class MessageDetails : MessageDesignerView
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CurrentPage.Title = this.IsRollBackMessage ? "Rollback Message Details" : "Message Details";
        }

        /// <summary>
        /// Registers the editing controls for client script, loads the message on the first pass,
        /// and publishes the current format both to the client and to ViewState.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.RegisterControlOnClient(this.useTemplateCheckBox);
            this.RegisterControlOnClient(this.subjectTextBox);
            this.RegisterControlOnClient(this.formatMessageDropDown);
            this.RegisterControlOnClient(this.MessageBodyEditorEx);

            // SetMessageData runs only while Initialized is false and the flag is set right after,
            // so later passes keep the control values rather than reloading them from the message.
            if (!this.Initialized)
            {
                this.SetMessageData();
                // The braces go in as format arguments so the format string needs no escaped
                // braces; the postback only fires when the client ConfirmUseTemplate() returns
                // true.
                this.useTemplateCheckBox.Attributes.Add("onclick", string.Format("if(ConfirmUseTemplate()) {0} {1} ;{2}", "{", Page.ClientScript.GetPostBackEventReference(new PostBackOptions(this.useTemplateCheckBox)), "}"));
                this.Initialized = true;
            }

            // The selected value is written into script unquoted, so it becomes a JavaScript
            // number such as 2.
            ScriptManager.RegisterClientScriptBlock(this.Page, this.formatMessageDropDown.GetType(), "lastFormat", string.Format(CultureInfo.InvariantCulture, "var lastMessageFormat = {0};", this.formatMessageDropDown.SelectedValue), true);
            // Change handlers run before OnPreRender, so during a format change ParseTextToHtml
            // still reads the format from before the change.
            this.ViewState["lastMessageFormat"] = this.formatMessageDropDown.SelectedValue;
            this.useTemplateCheckBox.Visible = this.IsRollBackMessage;
            this.MessageTemplates.Enabled = !this.IsRollBackMessage;

            // Runs after SetMessageData, so a checked use-template box disables the subject,
            // format and expression buttons on the first render too.
            this.SetControlsEnabled(!this.useTemplateCheckBox.Checked);
            this.formatMessageDropDown.Attributes["onChange"] = "var result = OnBodyFormatChange(); if(!result) return;";

            this.RegisterMessageWizards();
            ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "MessageDetails", UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Messaging/MessageDetails.js"));
        }

        /// <summary>
        /// The design mode is chosen from the new value; the body is then converted to plain text
        /// for "2" or passed to ParseTextToHtml otherwise. Example: "3" calls
        /// SetDesignByFormat(PlainText, false), which hides the toolbar and selects Html edit mode.
        /// </summary>
        protected void OnFormatMessageChanged(object sender, EventArgs e)
        {
            MessageFormat format = (this.formatMessageDropDown.SelectedValue == "2" || this.formatMessageDropDown.SelectedValue == "3") ? MessageFormat.PlainText : MessageFormat.Html;

            this.SetDesignByFormat(format, this.formatMessageDropDown.SelectedValue == "1");

            if (this.formatMessageDropDown.SelectedValue == "2")
            {
                this.MessageBodyEditorEx.Content = this.ParseHtmlToClearText(this.MessageBodyEditorEx.Content);
            }
            else
            {
                this.MessageBodyEditorEx.Content = this.ParseTextToHtml(this.MessageBodyEditorEx.Content);
            }
        }

        /// <summary>
        /// Checking the box on a rollback message loads the extension's rollback template, forces
        /// plain text and per-recipient calculation, and makes the editor preview-only. Any other
        /// case restores the design from the stored Message, not from the drop-down. SetMessageData
        /// also calls this with null arguments.
        /// </summary>
        protected void OnUseTemplateChanged(object sender, EventArgs e)
        {
            if (this.useTemplateCheckBox.Checked && this.IsRollBackMessage)
            {
                var template = this.Activity.Extensions.Find<SendMessageActivityRollbackExtension>().GetRollbackMessageTemplate();

                this.MessageBodyEditorEx.Content = template.Body.ToString();
                this.subjectTextBox.Text = template.Subject.ToString();
                this.formatMessageDropDown.SelectedValue = "2";
                this.calculatePerRecipientCheckBox.Enabled = false;
                this.calculatePerRecipientCheckBox.Checked = true;

                this.SetDesignByFormat(MessageFormat.PlainText, false);

                this.MessageBodyEditorEx.EditModes = EditModes.Preview;
                this.MessageBodyEditorEx.Enabled = false;
            }
            else
            {
                this.calculatePerRecipientCheckBox.Enabled = true;
                this.SetDesignByFormat(this.Message.Format, this.Message.DesigntimeSettings.EnableHtmlPreview);
                this.MessageBodyEditorEx.EditModes = EditModes.All;
                this.MessageBodyEditorEx.Enabled = true;
            }
        }

        /// <summary>
        /// Picks the list item whose text matches the stored template name. A null template first
        /// gets a "(None)" item with an empty value; an empty template name looks up "(None)" but
        /// adds no such item.
        /// </summary>
        protected void OnMessageTemplatesDataBound(object sender, EventArgs e)
        {
            var sortList = from li in new List<ListItem>(this.MessageTemplates.Items.Cast<ListItem>())
                           orderby li.Text, li.Text == "(Default Message Template)"
                           select li;

            sortList.ToList();

            if (this.Message.MessageTemplate == null)
            {
                ListItem li = new ListItem("(None)", string.Empty);
                this.MessageTemplates.Items.Insert(0, li);
            }

            string templateName = this.Message.MessageTemplate;
            if (string.IsNullOrEmpty(templateName))
            {
                templateName = "(None)";
            }

            ListItem item = this.MessageTemplates.Items.FindByText(templateName);
            if (item != null)
            {
                this.MessageTemplates.ClearSelection();
                item.Selected = true;
            }
            else
            {
                ListItem li = new ListItem("?" + templateName + "?", "?");
                this.MessageTemplates.Items.Insert(0, li);
                this.MessageTemplates.ClearSelection();
                li.Selected = true;
            }
        }

        /// <summary>
        /// The data source's context is built on the data model of the "sys:Integration" namespace.
        /// </summary>
        protected void OnDataSourceContextCreating(object sender, EntityDataSourceContextEventArgs e)
        {
            var dataModel = this.GetService<Data.IEntityDataModelService>().GetDataModel((EntityNamespace)"sys:Integration");
            e.DataContext = DataContextManager.CreateDataContext(dataModel, this.SequencePage);
        }

        /// <summary>
        /// Once the user picks another item, the "?" placeholder is removed so it cannot be chosen
        /// again.
        /// </summary>
        protected void OnMessageTemplatesSelectedIndexChanged(object sender, EventArgs e)
        {
            ListItem item = this.MessageTemplates.Items.FindByValue("?");
            if (item != null)
            {
                this.MessageTemplates.Items.Remove(item);
            }
        }

        protected void OncalculatePerRecipientCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.ValidateLocalizationAndCalculation();
        }

        /// <summary>
        /// Copies the stored message into the controls and does nothing when Message is null. The
        /// localization mode is stored as its byte value in text, e.g. "2", which IsValid and
        /// ValidateLocalizationAndCalculation compare against.
        /// </summary>
        private void SetMessageData()
        {
            if (this.Message != null)
            {
                var format = this.Message.Format;
                this.subjectTextBox.Text = (this.Message.Subject ?? string.Empty).ToString();
                this.MessageBodyEditorEx.Content = (this.Message.Body ?? string.Empty).ToString();

                this.MessageEditor.LocalizationMode = ((byte)this.Message.LocalizationMode).ToString();
                // Plain text maps to "2"; HTML maps to "3" when preview is off and to "1"
                // otherwise.
                if (format == MessageFormat.PlainText)
                {
                    this.formatMessageDropDown.SelectedValue = "2";
                }
                else if (this.Message.DesigntimeSettings.EnableHtmlPreview == false)
                {
                    this.formatMessageDropDown.SelectedValue = "3";
                }
                else
                {
                    this.formatMessageDropDown.SelectedValue = "1";
                }

                this.SetDesignByFormat(this.Message.Format, this.Message.DesigntimeSettings.EnableHtmlPreview);
                // The checkbox is the inverse of IsCalculatedOnce: checked means the message is
                // worked out per recipient.
                this.calculatePerRecipientCheckBox.Checked = !this.Message.IsCalculatedOnce;

                if (this.IsRollBackMessage)
                {
                    this.useTemplateCheckBox.Checked = ((RollbackMessage)this.Message).UseTemplate;
                    if (this.useTemplateCheckBox.Checked)
                    {
                        this.calculatePerRecipientCheckBox.Enabled = this.Message.IsCalculatedOnce;
                        this.calculatePerRecipientCheckBox.Checked = true;
                    }
                }

                // Reapplies the template or normal editor state to match the checkbox that was
                // just loaded.
                this.OnUseTemplateChanged(null, null);
            }
        }

        /// <summary>
        /// Turns the subject textbox, both expression buttons and the format drop-down on or off
        /// together. Disabling also hides the editor's bottom toolbar; enabling leaves the toolbar
        /// as it is, and SetDesignByFormat sets it.
        /// </summary>
        private void SetControlsEnabled(bool enable)
        {
            TextBox txt = this.subjectTextBox;
            Button btn = this.subjectExpressionButton;
            this.formatMessageDropDown.Enabled = btn.Enabled = this.messageExpressionButton.Enabled = enable;
            txt.Enabled = btn.Enabled = enable;

            if (enable == false)
            {
                this.MessageBodyEditorEx.DisplayBottomToolBar = false;
            }
        }

        /// <summary>
        /// One options object serves both wizards. The subject dialog reference is taken before the
        /// title, object, callbacks and format are changed for the body.
        /// </summary>
        private void RegisterMessageWizards()
        {
            if (this.Message != null)
            {
                var options = new WorkflowExpressionWizardOptions(this.detailsUpdatePanel, this.Activity.Workflow, this.Activity);

                // subject wizard
                options.PageTitle = "Message Activity Wizard";
                options.WizardTitle = "Customize Message Subject";
                options.ClientValueControl = this.subjectTextBox.ClientID;
                options.ExpressionFormat = SqExpressionFormat.String;
                this.subjectExpressionButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(options);

                //messageExpressionButton wizard
                options.WizardTitle = "Customize Message Body";
                options.Object = (this.Message.Body ?? string.Empty).ToString();
                // Before the dialog opens, the editor's current HTML is copied into the object
                // control, so the wizard sees edits that have not been posted yet.
                options.ClientUrlModifier = "function(url){ document.getElementById(\"" + options.ClientObjectControl + "\").value = $find(\"" + this.MessageBodyEditorEx.ClientID + "\").get_html(); return url; }";
                // The wizard's result replaces the editor HTML only when a value comes back.
                options.ClientCallback = "function(val){ if (val != undefined){ $find(\"" + this.MessageBodyEditorEx.ClientID + "\").set_html(val); }; return false; }";
                options.ValidateEmptyExpression = false;

                // The body expression stays plain String only for the plain-text format.
                if (this.formatMessageDropDown.SelectedValue != "2")
                {
                    options.ExpressionFormat = SqExpressionFormat.HtmlString;
                }

                options.EnableHtmlDesigntime = this.formatMessageDropDown.SelectedValue != "3";
                this.messageExpressionButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(options);
            }
        }

        /// <summary>
        /// Example: (Html, true) selects Design mode; (Html, false) and any PlainText call select
        /// Html mode. Only Html shows the bottom toolbar.
        /// </summary>
        private void SetDesignByFormat(MessageFormat format, bool enableDesigntime)
        {
            this.MessageBodyEditorEx.DisplayBottomToolBar = format == MessageFormat.Html;
            this.MessageBodyEditorEx.ActiveEditMode = format == MessageFormat.Html && enableDesigntime ? EditModes.Design : EditModes.Html;
            this.MessageBodyEditorEx.EnableHtmlDesigntime = enableDesigntime;
        }

        /// <summary>
        /// Whitespace is collapsed first, so the only line breaks left are the ones added before
        /// "&lt;br&gt;", "&lt;br " and "&lt;p ". Head and script blocks are removed, nine named
        /// entities are decoded, then every remaining tag is stripped. Example: "a&lt;br&gt;b"
        /// becomes "a\n&lt;br&gt;b" and then "a\nb".
        /// </summary>
        private string ParseHtmlToClearText(string HtmlString)
        {
            HtmlString = HtmlString.Replace("\n", " ");
            HtmlString = HtmlString.Replace("\t", " ");
            HtmlString = Regex.Replace(HtmlString, @"\s+", " ");
            HtmlString = Regex.Replace(HtmlString, @"<head.*?</head>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            HtmlString = Regex.Replace(HtmlString, @"<script.*?</script>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            var html = new StringBuilder(HtmlString);
            string[] literals = { @"&nbsp;", @"&amp;", @"&quot;", @"&lt;", @"&gt;", @"&reg;", @"&copy;", @"&bull;", @"&trade;" };
            string[] convertCodes = { " ", "&", "\"", "<", ">", "®", "©", "•", "™" };

            for (var i = 0; i < literals.Length; i++)
            {
                html.Replace(literals[i], convertCodes[i]);
            }

            html.Replace("<br>", "\n<br>");
            html.Replace("<br ", "\n<br ");
            html.Replace("<p ", "\n<p ");

            HtmlString = html.ToString();

            return Regex.Replace(HtmlString, @"<[^>]*>", @"");
        }

        /// <summary>
        /// Converts newlines only when the previous format was plain text ("2"), e.g. "a\nb"
        /// becomes "a&lt;br /&gt;b"; other text is returned unchanged.
        /// </summary>
        private string ParseTextToHtml(string text)
        {
            if ((this.ViewState["lastMessageFormat"] as string) == "2")
            {
                // replace enters by <BR>
                return text.Replace("\n", "<br />");
            }

            return text;
        }

        /// <summary>
        /// Writes nothing until the control has loaded its data. With the template switch on, only
        /// UseTemplate and IsCalculatedOnce are written; subject, body, format and template keep
        /// their stored values.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            if (this.Initialized)
            {
                var message = this.GetMessage(workflowElement);

                if (this.IsRollBackMessage)
                {
                    ((RollbackMessage)message).UseTemplate = this.useTemplateCheckBox.Checked;
                }

                if (!this.useTemplateCheckBox.Checked)
                {
                    // "3" is saved as Html with preview off, and "1" as Html with preview on.
                    var format = this.formatMessageDropDown.SelectedValue == "2" ? MessageFormat.PlainText : MessageFormat.Html;
                    // The editor content is HTML-decoded before tags and attributes are filtered.
                    var body = SimpleGetSafeHtmlFragment(HttpUtility.HtmlDecode(this.MessageBodyEditorEx.Content));
                    var htmlBodyType = (format == MessageFormat.PlainText) ? SqExpressionFormat.String : SqExpressionFormat.HtmlString;
                    message.Subject = SqExpression.Create(this.subjectTextBox.Text, SqExpressionFormat.String);
                    message.Body = SqExpression.Create(body, htmlBodyType);
                    message.Format = format;
                    message.DesigntimeSettings.EnableHtmlPreview = this.formatMessageDropDown.SelectedValue == "1";

                    // The "(None)" item's empty value and the "?" placeholder both leave
                    // MessageTemplate as stored; rollback messages never set it.
                    if (!this.IsRollBackMessage && this.MessageTemplates.SelectedItem.Value != string.Empty && this.MessageTemplates.SelectedItem.Value != "?")
                    {
                        message.MessageTemplate = this.MessageTemplates.SelectedItem.Text;
                    }
                }

                message.IsCalculatedOnce = !this.calculatePerRecipientCheckBox.Checked;
            }
        }

        /// <summary>
        /// Gathers every failed check into one text. The localization message repeats the rule that
        /// ValidateLocalizationAndCalculation enforces when the checkbox changes.
        /// </summary>
        public override bool IsValid(out string errorMessage)
        {
            bool valid = true;
            string message = string.Empty;

            if (this.subjectTextBox.Text == string.Empty)
            {
                message = "-The message subject is required.\n";
                valid = false;
            }

            if (string.IsNullOrEmpty(this.MessageBodyEditorEx.Content))
            {
                message += "-The message body is required.\n";
                valid = false;
            }

            if (this.MessageTemplates.SelectedValue == "?")
            {
                message += "-The Message Template is required.\n";
                valid = false;
            }

            if (this.MessageEditor.LocalizationMode == "2" && !this.calculatePerRecipientCheckBox.Checked)
            {
                message += "Recipient localization mode is valid only when Calculate per Recipient is checked!\n" +
                "The value of Localization Mode will be changed to Inherited.";
                valid = false;
            }

            errorMessage = message;
            return valid;
        }

        /// <summary>
        /// Recipient localization ("2") needs per-recipient calculation, so unchecking calculation
        /// switches the mode to inherited.
        /// </summary>
        private void ValidateLocalizationAndCalculation()
        {
            if (this.MessageEditor.LocalizationMode == "2" && !this.calculatePerRecipientCheckBox.Checked)
            {
                this.MessageEditor.SetLocalizationModeInherited();
            }
        }

        /// <summary>
        /// Repeats all removals until a pass changes nothing, so a tag rebuilt by a removal is
        /// removed too. Example: "&lt;scr&lt;script&gt;ipt&gt;" leaves "&lt;script&gt;", which the
        /// next pass removes. Null or empty input is returned as given.
        /// </summary>
        private static string SimpleGetSafeHtmlFragment(string fragment)
        {
            if (!string.IsNullOrEmpty(fragment))
            {
                string previous;
                do
                {
                    previous = fragment;
                    fragment = StripHtmlTag(fragment, "applet");
                    fragment = StripHtmlTag(fragment, "body");
                    fragment = StripHtmlTag(fragment, "frame");
                    fragment = StripHtmlTag(fragment, "script");
                    fragment = StripHtmlTag(fragment, "frameset");
                    fragment = StripHtmlTag(fragment, "html");
                    fragment = StripHtmlTag(fragment, "iframe");
                    fragment = StripHtmlTag(fragment, "layer");
                    fragment = StripHtmlTag(fragment, "ilayer");
                    fragment = StripHtmlTag(fragment, "meta");
                    fragment = StripHtmlTag(fragment, "object");
                    // Keeps the tag text up to the whitespace, slash or quote before an on...
                    // attribute and drops the attribute with its value. Example: <img src=x
                    // onerror="a()"> becomes <img src=x >.
                    fragment = Regex.Replace(fragment, "(<[^>]*[\\s/\"'])on\\w+\\s*=\\s*(\"[^\"]*\"|'[^']*'|[^\\s>]*)", "$1", RegexOptions.IgnoreCase);
                    // Inside a tag, removes the javascript: or vbscript: scheme, including forms
                    // with whitespace between the letters.
                    fragment = Regex.Replace(fragment, "(<[^>]*?)(j\\s*a\\s*v\\s*a|v\\s*b)\\s*s\\s*c\\s*r\\s*i\\s*p\\s*t\\s*:", "$1", RegexOptions.IgnoreCase);
                } while (fragment != previous);
            }

            return fragment;
        }

        /// <summary>
        /// Removes opening and self-closing tags, closing tags, and the backslash form "&lt;\tag",
        /// but keeps the text between them, e.g. "&lt;script&gt;x&lt;/script&gt;" becomes "x". The
        /// tag name is matched as a prefix, so "frame" also removes "&lt;frameset&gt;".
        /// </summary>
        private static string StripHtmlTag(string fragment, string tag)
        {
            string pattern1 = "<\\s*(" + tag + ")([^>]*)\\/*>";
            string pattern2 = "<\\/\\s*(" + tag + ")([^>]*)>";
            string pattern3 = "<\\\\\\s*(" + tag + ")([^>]*)>";

            fragment = Regex.Replace(fragment, pattern1, string.Empty, RegexOptions.IgnoreCase);
            fragment = Regex.Replace(fragment, pattern2, string.Empty, RegexOptions.IgnoreCase);
            fragment = Regex.Replace(fragment, pattern3, string.Empty, RegexOptions.IgnoreCase);

            return fragment;
        }
    }
}
