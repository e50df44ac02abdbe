/*
 * Builds an ASP.NET form for composing a message from a CreateMessageViewModel held in
 * DataContext, and writes the user's input back into that model before running its Submit or Reset
 * command. CreateChildControls rebuilds the same control tree with fixed IDs on every request, so
 * posted values land back in the same controls. OnPreRender fills the controls from the model
 * once, guarded by a view-state flag, and later postbacks rely on each control's own view state.
 * Render reapplies CSS classes, sizes and validation groups on every request. HTML bodies pass
 * through SimpleGetSafeHtmlFragment both when loaded from the model and when sent back to it.
 */
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.TransparentProxy.Views;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Rad.Web.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    public class CreateMessageView : Panel, INamingContainer, ICreateMessageUIView
    {
        /// <summary>
        /// Shared by the validation summary, the recipient box's required check and the two send
        /// buttons, so they validate as one group while the reset button stays outside it.
        /// </summary>
        const string createMessageValidationGroupName = "CreateMessageValidationGroup";

        Panel titlePanel;
        Literal titleControl;
        Table messageTable;
        Panel footerPanel;
        ValidationSummary validationSummary;
        Literal toTitleControl;
        RecipientPickerTextBox toTextBox;
        Literal subjectTitleControl;
        TextBox subjectTextBox;
        /// <summary>
        /// Kept as a field so OnPreRender can hide the whole due-date row when the message is not a
        /// task.
        /// </summary>
        TableRow dueDateTableRow;
        Literal dueDateTitleControl;
        RadDatePicker dueDateDateControl;
        Literal messageModeTitleControl;
        DropDownList messageModeDropDownList;
        Literal bodyTitleControl;
        /// <summary>
        /// Only one of bodyTextBox and bodyHtmlEditor is ever created, depending on Format, so
        /// every use of either must sit behind the same Format check or it will hit a null field.
        /// </summary>
        TextBox bodyTextBox;
        Editor bodyHtmlEditor;
        Button sendAnotherButton;
        Button sendButton;
        Button resetButton;
        HtmlInputHidden resetHidden;

        /// <summary>
        /// Falls back to PlainText when DataContext is missing or of another type, so the body row
        /// still gets a plain text box.
        /// </summary>
        MessageFormat Format
        {
            get
            {
                var createMessageViewModel = DataContext as CreateMessageViewModel;
                return (createMessageViewModel == null) ? MessageFormat.PlainText : createMessageViewModel.Format;
            }
        }

        /// <summary>
        /// Defaults to true without a CreateMessageViewModel. It is read only while the HTML editor
        /// is built.
        /// </summary>
        private bool EnableHtmlDesigntime
        {
            get
            {
                var createMessageViewModel = DataContext as CreateMessageViewModel;
                return (createMessageViewModel == null) ? true : createMessageViewModel.EnableHtmlDesigntime;
            }
        }

        public CreateMessageView() { }

        #region ICreateMessageUIView Members

        public object DataContext { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Stored in ViewState rather than a field, so it survives postbacks and OnPreRender fills
        /// the controls from the model only on the first request.
        /// </summary>
        private bool IsInitialized
        {
            get { return ViewState.Get<bool>("IsInitialized"); }
            set { ViewState.Set("IsInitialized", value); }
        }

        string ImagesPath
        {
            // Appends the fixed folder to the theme path. PrepareControlForRendering uses it for
            // the recipient picker image.
            get { return Utils.PathUtil.ThemePath + "WorkflowExplorer/Images/"; }
        }

        #endregion

        #region Overriden Methods

        protected override void CreateChildControls()
        {
            // Clears earlier children so a repeated call does not add the tree twice.
            Controls.Clear();

            //Title
            titlePanel = new Panel();
            Controls.Add(titlePanel);
            CreateTitleControls();

            //Separator
            CreateSeparatorLine();

            //Validation
            validationSummary = new ValidationSummary();
            Controls.Add(validationSummary);

            //Rows
            messageTable = new Table();
            // The table is added here but its rows come later, so it renders between the first and
            // second separators even though the second separator is created before the rows.
            Controls.Add(messageTable);

            //Separator
            CreateSeparatorLine();

            //To
            CreateToRowControls();

            //Subject
            CreateSubjectRowControls();

            //Body
            CreateBodyRowControls();

            //Due Date
            CreateDueDateRowControls();

            //Mode
            CreateMessageModeRowControls();

            //Footer
            footerPanel = new Panel();
            Controls.Add(footerPanel);
            CreateFooterControls();
        }

        /// <summary>
        /// Each call adds a new hr at the current end of Controls, so its place in the rendered
        /// output depends on when it is called.
        /// </summary>
        void CreateSeparatorLine()
        {
            var hr = new HtmlGenericControl("hr");
            hr.Attributes.Add("class", "weCreateMessageSeparatorLine");
            Controls.Add(hr);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // After the first request the flag is true, so user edits are kept instead of being
            // overwritten by model values on every postback.
            if (!IsInitialized)
            {
                var createMessageViewModel = DataContext as CreateMessageViewModel;
                if (createMessageViewModel == null)
                {
                    // With no usable model, the view hides itself. It still sets IsInitialized, so
                    // it does not try again on later postbacks.
                    Visible = false;
                }
                else
                {
                    //Validation
                    validationSummary.ValidationGroup = createMessageValidationGroupName;
                    validationSummary.EnableClientScript = true;
                    validationSummary.ShowMessageBox = true;
                    validationSummary.ShowSummary = false;
                    validationSummary.DisplayMode = ValidationSummaryDisplayMode.List;

                    //Title
                    titleControl.Text = createMessageViewModel.Title;
                    //To
                    this.toTextBox.Recipients = createMessageViewModel.Recipients.ToList();
                    // The recipient box carries its own required check in the shared group, which
                    // makes Page.IsValid false in SendMessage when no recipient is chosen.
                    this.toTextBox.Required = true;
                    this.toTextBox.RequiredErrorMessage = createMessageViewModel.ChooseRecipientValidationMessage;
                    this.toTextBox.RequiredValidationGroup = createMessageValidationGroupName;
                    //Subject
                    this.subjectTextBox.Text = createMessageViewModel.Subject;

                    //Body
                    if (this.Format == MessageFormat.PlainText)
                    {
                        this.bodyTextBox.Text = createMessageViewModel.Body;
                    }
                    else
                    {
                        // Model HTML is filtered before it reaches the editor, the same way
                        // SendMessage filters editor content before it returns to the model.
                        this.bodyHtmlEditor.Content = SimpleGetSafeHtmlFragment(createMessageViewModel.Body);
                    }

                    //Due Date
                    if (createMessageViewModel.DueDate > DateTime.MinValue)
                    {
                        // DateTime.MinValue is treated as "no due date", so the picker stays empty
                        // instead of showing year 1.
                        this.dueDateDateControl.SelectedDate = createMessageViewModel.DueDate;
                    }

                    dueDateDateControl.Culture = GlobalizationInfo.Current.Culture;
                    dueDateDateControl.UICulture = GlobalizationInfo.Current.UICulture;

                    //Mode
                    this.messageModeDropDownList.Items.Add(new ListItem(Rs.GetString("None"), ((int)MessageMode.None).ToString()));
                    this.messageModeDropDownList.Items.Add(new ListItem(Rs.GetString("SendLink"), ((int)MessageMode.SendLink).ToString()));

                    // EmailOnly is offered only for non-task messages, so a task can list just
                    // None and SendLink.
                    if (!createMessageViewModel.IsTask)
                    {
                        this.messageModeDropDownList.Items.Add(new ListItem(Rs.GetString("EmailOnly"), ((int)MessageMode.EmailOnly).ToString()));
                    }

                    // The invariant culture makes the selected value match the item values built
                    // above.
                    this.messageModeDropDownList.SelectedValue = ((int)createMessageViewModel.Mode).ToString(System.Globalization.CultureInfo.InvariantCulture);

                    //Resources
                    this.toTextBox.ImageTooltip = createMessageViewModel.RecipientsButtonTooltip;
                    this.toTitleControl.Text = createMessageViewModel.RecipientsTitle;
                    this.subjectTitleControl.Text = createMessageViewModel.SubjectTitle;
                    // The body, due date and mode labels get a trailing colon here, while the
                    // recipient and subject titles are used exactly as the model gives them.
                    this.bodyTitleControl.Text = createMessageViewModel.BodyTitle + ":";
                    this.dueDateTitleControl.Text = createMessageViewModel.DueDateTitle + ":";
                    this.messageModeTitleControl.Text = createMessageViewModel.ModeTitle + ":";
                    this.sendButton.Text = createMessageViewModel.SendButtonText;
                    this.sendAnotherButton.Text = createMessageViewModel.SendAnotherButtonText;
                    this.resetButton.Text = createMessageViewModel.ResetButtonText;

                    dueDateTableRow.Visible = createMessageViewModel.IsTask;
                }

                IsInitialized = true;
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Runs at render time on every request. These settings are applied after view state is
            // saved, so they are not carried into the next request and must be set each time.
            PrepareControlForRendering();

            base.Render(writer);
        }
        #endregion

        #region Private Methods

        void PrepareControlForRendering()
        {
            CssClass = GlobalizationInfo.Current.IsRightToLeft ? "weCreateMessageView weView weViewRtl" : "weCreateMessageView weView";

            //Table
            titlePanel.CssClass = "weCreateMessageViewTitle";

            this.toTextBox.ImageUrl = this.ImagesPath + "goToList.png";
            // A percentage width lets the subject box stretch with its cell, while the body and
            // mode controls get fixed pixel widths below.
            this.subjectTextBox.Style.Add("width", "99.5%");

            if (this.Format == MessageFormat.PlainText)
            {
                this.bodyTextBox.TextMode = TextBoxMode.MultiLine;
                this.bodyTextBox.EnableViewState = true;
                this.bodyTextBox.Rows = 8;
                this.bodyTextBox.Style.Add("width", "400px");
            }
            else
            {
                bodyHtmlEditor.Height = Unit.Pixel(330);
                bodyHtmlEditor.Width = Unit.Pixel(635);
            }

            this.messageModeDropDownList.Style.Add("width", "410px");

            //Footer
            footerPanel.Style.Add("text-align", GlobalizationInfo.Current.IsRightToLeft ? "left" : "right");
            PrepareButtonForRendering(sendAnotherButton);
            PrepareButtonForRendering(sendButton);
            PrepareButtonForRendering(resetButton);

            sendAnotherButton.ValidationGroup = createMessageValidationGroupName;
            sendButton.ValidationGroup = createMessageValidationGroupName;
            // Reset skips validation, so it still posts back when the required recipient is empty.
            resetButton.CausesValidation = false;

            //Table
            for (int i = 0; i < this.messageTable.Rows.Count; i++)
            {
                TableRow row = this.messageTable.Rows[i];
                row.Cells[0].CssClass = "weCreateMessageTitleCell";
                row.Cells[1].CssClass = "weCreateMessageControlCell";
            }
        }

        void PrepareButtonForRendering(Button button)
        {
            button.CssClass = "weCreateMessageViewButton";
        }

        void CreateTitleControls()
        {
            titleControl = new Literal();
            titlePanel.Controls.Add(titleControl);
        }

        void CreateToRowControls()
        {
            // A direct cast, unlike the soft casts elsewhere. The activity and workflow instance
            // ids become the query string of the recipient picker page.
            var createModel = (CreateMessageViewModel)DataContext;
            var resolutionService = new ActivityInstanceResolutionService(createModel.ActivityInstanceId, createModel.WorkflowInstanceId);

            TableRow dataRow = new TableRow();
            messageTable.Rows.Add(dataRow);

            TableCell tableCell = new TableCell();
            dataRow.Cells.Add(tableCell);

            this.toTitleControl = new Literal();
            tableCell.Controls.Add(this.toTitleControl);

            tableCell = new TableCell();
            dataRow.Cells.Add(tableCell);

            this.toTextBox = new RecipientPickerTextBox();
            // The picker URL is the layouts path plus ChooseRecipients.aspx, with the resolution
            // service's BaseQuery as its query string.
            toTextBox.RecipientPickerUrl = string.Format(PathUtil.LayoutsVirtualPath + "ChooseRecipients.aspx?{0}", resolutionService.BaseQuery);
            // Fixed child IDs inside this naming container give the same client names on each
            // rebuild, which is how posted values find their controls again.
            this.toTextBox.ID = "to";
            tableCell.Controls.Add(this.toTextBox);
        }

        void CreateSubjectRowControls()
        {
            TableCell tableCell;

            TableRow dataRow = new TableRow();
            messageTable.Rows.Add(dataRow);

            tableCell = new TableCell();
            dataRow.Cells.Add(tableCell);

            this.subjectTitleControl = new Literal();
            tableCell.Controls.Add(this.subjectTitleControl);

            tableCell = new TableCell();
            // The control cell spans two columns, although each row has only two cells.
            tableCell.ColumnSpan = 2;
            dataRow.Cells.Add(tableCell);

            this.subjectTextBox = new TextBox();
            this.subjectTextBox.ID = "subject";
            tableCell.Controls.Add(this.subjectTextBox);
        }

        void CreateBodyRowControls()
        {
            TableCell tableCell;

            TableRow dataRow = new TableRow();
            messageTable.Rows.Add(dataRow);

            tableCell = new TableCell();
            dataRow.Cells.Add(tableCell);

            this.bodyTitleControl = new Literal();
            tableCell.Controls.Add(this.bodyTitleControl);

            tableCell = new TableCell();
            tableCell.ColumnSpan = 2;
            dataRow.Cells.Add(tableCell);

            if (this.Format == MessageFormat.PlainText)
            {
                this.bodyTextBox = new TextBox();
                this.bodyTextBox.ID = "body";
                tableCell.Controls.Add(this.bodyTextBox);
            }
            else
            {
                this.bodyHtmlEditor = new Editor();
                // The HTML editor's settings are applied when it is created, because
                // CreateChildControls runs before OnPreRender fills in its content.
                this.bodyHtmlEditor.EnableHtmlDesigntime = this.EnableHtmlDesigntime;
                this.bodyHtmlEditor.ID = "body";
                this.bodyHtmlEditor.DisplayBottomToolBar = false;
                this.bodyHtmlEditor.Skin = "Metro";
                this.bodyHtmlEditor.EnableResize = false;
                this.bodyHtmlEditor.ShowCopyPasteButtons = false;
                this.bodyHtmlEditor.SupportsExpressions = true;

                tableCell.Controls.Add(this.bodyHtmlEditor);
            }
        }

        void CreateDueDateRowControls()
        {
            TableCell tableCell;
            dueDateTableRow = new TableRow();
            this.messageTable.Rows.Add(dueDateTableRow);

            tableCell = new TableCell();
            dueDateTableRow.Cells.Add(tableCell);

            this.dueDateTitleControl = new Literal();
            tableCell.Controls.Add(this.dueDateTitleControl);

            tableCell = new TableCell();
            tableCell.ColumnSpan = 2;
            dueDateTableRow.Cells.Add(tableCell);

            this.dueDateDateControl = new RadDatePicker();
            this.dueDateDateControl.ID = "dueDate";
            tableCell.Controls.Add(this.dueDateDateControl);
        }

        void CreateMessageModeRowControls()
        {
            TableCell tableCell;

            TableRow dataRow = new TableRow();
            messageTable.Rows.Add(dataRow);

            tableCell = new TableCell();
            dataRow.Cells.Add(tableCell);

            this.messageModeTitleControl = new Literal();
            tableCell.Controls.Add(this.messageModeTitleControl);

            tableCell = new TableCell();
            tableCell.ColumnSpan = 2;
            dataRow.Cells.Add(tableCell);

            this.messageModeDropDownList = new DropDownList();
            // The ID predates the mode list's current contents. It only needs to stay stable
            // across postbacks.
            this.messageModeDropDownList.ID = "sendMail";
            tableCell.Controls.Add(this.messageModeDropDownList);
        }

        /// <summary>
        /// Non-breaking-space literals separate the buttons. resetHidden is added last, after the
        /// reset button.
        /// </summary>
        void CreateFooterControls()
        {
            sendAnotherButton = new Button();
            sendAnotherButton.ID = "sendAnother";
            sendAnotherButton.Click += OnSendAnotherButtonClick;
            footerPanel.Controls.Add(sendAnotherButton);
            footerPanel.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

            sendButton = new Button();
            sendButton.ID = "send";
            sendButton.Click += OnSendButtonClick;
            footerPanel.Controls.Add(sendButton);
            footerPanel.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

            resetButton = new Button();
            resetButton.ID = "reset";
            resetButton.Click += OnResetButtonClick;
            footerPanel.Controls.Add(resetButton);

            this.resetHidden = new HtmlInputHidden();
            this.resetHidden.ID = "hiddenReset";
            footerPanel.Controls.Add(this.resetHidden);
        }

        private void OnSendAnotherButtonClick(object sender, EventArgs e)
        {
            SendMessage(true);
        }

        private void OnSendButtonClick(object sender, EventArgs e)
        {
            SendMessage(false);
        }

        private void OnResetButtonClick(object sender, EventArgs e)
        {
            var createMessageViewModel = DataContext as CreateMessageViewModel;
            if (createMessageViewModel != null)
            {
                // Reset is left entirely to the model's command. This view does not clear its own
                // controls here.
                createMessageViewModel.Reset.Execute(null);
            }
        }

        private void SendMessage(bool sendAnother)
        {
            // Stops when there is no page or validation failed, such as when no recipient is
            // chosen, so nothing reaches the model.
            if (this.Page == null || !this.Page.IsValid)
            {
                return;
            }

            var createMessageViewModel = DataContext as CreateMessageViewModel;
            if (createMessageViewModel != null)
            {
                createMessageViewModel.Subject = this.subjectTextBox.Text;
                // The editor content is filtered on the way out, so the model only receives HTML
                // that has passed SimpleGetSafeHtmlFragment.
                createMessageViewModel.Body = (Format == MessageFormat.PlainText) ? this.bodyTextBox.Text : SimpleGetSafeHtmlFragment(this.bodyHtmlEditor.Content);
                createMessageViewModel.SendAnother = sendAnother;

                int messageModeValue;
                // If parsing fails, messageModeValue stays 0. The cast through byte keeps only the
                // low eight bits, so for example 2 maps to enum value 2.
                int.TryParse(this.messageModeDropDownList.SelectedValue, out messageModeValue);
                createMessageViewModel.Mode = (MessageMode)(byte)messageModeValue;

                var items = new ObservableCollection<Recipient>(this.toTextBox.Recipients);
                // Subject, body, SendAnother and mode are written to the model before this check,
                // so with no recipients the model is changed but Submit is not run.
                if (items.Count > 0)
                {
                    createMessageViewModel.Recipients = items;

                    // An empty picker leaves the model's existing DueDate untouched, even for
                    // non-task messages whose due-date row is hidden.
                    if (this.dueDateDateControl.SelectedDate.HasValue)
                    {
                        createMessageViewModel.DueDate = this.dueDateDateControl.SelectedDate.Value;
                    }

                    createMessageViewModel.Submit.Execute(null);
                }
            }
        }

        /// <summary>
        /// Strips a fixed list of tags, on* event attributes and javascript:/vbscript: prefixes
        /// with regular expressions. The passes repeat until the text stops changing. Null or empty
        /// input is returned as is.
        /// </summary>
        internal static string SimpleGetSafeHtmlFragment(string fragment)
        {
            if (!string.IsNullOrEmpty(fragment))
            {
                string previous;
                // A removal can join leftover text into a new match. For example,
                // "<scr<iframe></iframe>ipt>" becomes "<script>" only after the iframe is removed,
                // and because script is stripped before iframe, the next loop pass removes it.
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
                    fragment = StripHtmlTag(fragment, "style");
                    fragment = StripHtmlTag(fragment, "layer");
                    fragment = StripHtmlTag(fragment, "link");
                    fragment = StripHtmlTag(fragment, "ilayer");
                    fragment = StripHtmlTag(fragment, "meta");
                    fragment = StripHtmlTag(fragment, "object");
                    // Removes an on-name attribute and its quoted or bare value inside a tag while
                    // keeping the preceding space or quote. For example, <img src=x onerror="a()">
                    // becomes <img src=x >.
                    fragment = System.Text.RegularExpressions.Regex.Replace(fragment, "(<[^>]*[\\s/\"'])on\\w+\\s*=\\s*(\"[^\"]*\"|'[^']*'|[^\\s>]*)", "$1", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // Deletes a javascript: or vbscript: prefix inside a tag, even with whitespace
                    // between its letters. For example, <a href="java script:go()"> becomes <a
                    // href="go()">.
                    fragment = System.Text.RegularExpressions.Regex.Replace(fragment, "(<[^>]*?)(j\\s*a\\s*v\\s*a|v\\s*b)\\s*s\\s*c\\s*r\\s*i\\s*p\\s*t\\s*:", "$1", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                } while (fragment != previous);
            }
            return fragment;
        }

        /// <summary>
        /// Three nested replaces run from the inside out. First self-closing &lt;tag .../&gt; forms
        /// are removed, then paired &lt;tag&gt;...&lt;/tag&gt; blocks with their content, matched
        /// lazily so only up to the first closing tag goes. Last, any leftover opening or closing
        /// tag is removed. For example, "&lt;b&gt;hi&lt;/b&gt;&lt;script&gt;x()&lt;/script&gt;"
        /// with tag "script" leaves "&lt;b&gt;hi&lt;/b&gt;".
        /// </summary>
        private static string StripHtmlTag(string fragment, string tag)
        {
            return
                System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(fragment, "<(" + tag + ")([^>]*)/>", "",
                                                                             System.Text.RegularExpressions.RegexOptions.IgnoreCase), "<(" + tag + ")([^>]*)>[\\s\\S]*?</(" + tag + ")([^>]*)>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase),
                                                             "</?" + tag + "\\b[^>]*>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        #endregion
    }
}
