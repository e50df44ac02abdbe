/*
 * Shows one message as a server control: a table of title/value rows for subject, sender,
 * recipients, date and attachments, then a spacer row and a body cell. CreateChildControls builds
 * the table skeleton and the attachment links from DataContext. OnPreRender fills the row texts
 * and the body once and records that in view state. Render then applies CSS classes and sizing on
 * every request. The control also supplies its own popup window options and header texts to the
 * dialog host, taking the message id from the active MessageController.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Views.Resources;
using SelleZo.Sequence.Client.Web.Resources;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    [WebDialogWindowOptions(typeof(MessageDetailsView))]
    public class MessageDetailsView : Control, IMessageDetailsUIView, IWebDialogWindowOptionsProvider, IWebDialogWindow
    {
        public object DataContext { get; set; }

        /// <summary>
        /// Yields null when DataContext is missing or is not a MessageDetailsViewModel; OnPreRender
        /// hides the whole control in that case.
        /// </summary>
        private MessageDetailsViewModel Model { get { return this.DataContext as MessageDetailsViewModel; } }

        #region Controls
		
		private Table messageTable;

        private TableRow toRow;

        private TableRow fromRow;

        private TableRow dateRow;

        private TableRow subjectRow;

        private TableRow attachmentsRow;

        private HtmlGenericControl bodyControl;
		private TableCell bodyCell;

        private TableRow emptyRow;
        private TableCell emptyCell;
		
		#endregion

        #region State
		
        /// <summary>
        /// Kept in ViewState so it survives postbacks; once set, OnPreRender does not assign the
        /// row texts and body again.
        /// </summary>
        bool IsInitialized
        {
            get { return ViewState.Get<bool>("IsInitialized"); }
            set { ViewState.Set("IsInitialized", value); }
        }
		
		#endregion

        #region Control Building
		
		/// <summary>
		/// Clearing first keeps repeated calls from adding a second table. Rows are added in a
		/// fixed order: subject, from, to, date, attachments, spacer, body. Only the five detail
		/// rows get two cells, and PrepareControlForRendering relies on that count to find them.
		/// </summary>
		protected override void CreateChildControls()
        {
            this.Controls.Clear();

            messageTable = new Table();
            Controls.Add(messageTable);

            subjectRow = CreateMessageTableRow();
            fromRow = CreateMessageTableRow();
            toRow = CreateMessageTableRow();
            dateRow = CreateMessageTableRow();
            attachmentsRow = CreateMessageTableRow();

            messageTable.Rows.Add(subjectRow);
            messageTable.Rows.Add(fromRow);
            messageTable.Rows.Add(toRow);
            messageTable.Rows.Add(dateRow);
            messageTable.Rows.Add(attachmentsRow);

            emptyRow = new TableRow();
            messageTable.Rows.Add(emptyRow);

            emptyCell = new TableCell();
            emptyRow.Cells.Add(emptyCell);

            TableRow bodyRow = new TableRow();
            messageTable.Rows.Add(bodyRow);

            bodyCell = new TableCell();
            bodyRow.Cells.Add(bodyCell);

            bodyControl = new HtmlGenericControl("div");
            bodyCell.Controls.Add(bodyControl);

            // Links are appended to the detail cell of the attachments row, one per attachment in
            // model order, after the Literal that cell already holds.
            MessageDetailsViewModel model = DataContext as MessageDetailsViewModel;
            if (model != null && model.Attachments != null)
            {
                foreach (var attachment in model.Attachments)
                {
                    attachmentsRow.Cells[1].Controls.Add(CreateAttachmentCell(attachment));
                }
            }
        }

        /// <summary>
        /// The title cell holds a Label and the detail cell holds an encoding Literal, so values
        /// such as the subject are HTML-encoded on output. OnPreRender casts Controls[0] of each
        /// cell to ITextControl, so this layout must stay as it is.
        /// </summary>
        private TableRow CreateMessageTableRow()
        {
            TableRow row = new TableRow();

            TableCell titleCell = new TableCell();
            titleCell.Controls.Add(new Label());
            row.Cells.Add(titleCell);

            TableCell detailCell = new TableCell();
            detailCell.Controls.Add(new Literal() { Mode = LiteralMode.Encode });
            row.Cells.Add(detailCell);

            return row;
        }

        private LinkButton CreateAttachmentCell(MessageAttachmentData attachmentData)
        {
            LinkButton linkButton = new LinkButton();
            // The name is HTML-encoded before it becomes the link text, and each link ends in a
            // semicolon separator, so an attachment named a.pdf shows as "a.pdf;".
            linkButton.Text = string.Format("{0};", HttpUtility.HtmlEncode(attachmentData.Name));
            // The popup URL carries the message id, the attachment id and the current culture and
            // UI culture names as query values. Its 650x550 size matches the size set in
            // GetWindowOptions.
            linkButton.OnClientClick = string.Format("window.open('{0}?messageInstanceId={1}&messageAttachmentInstanceId={2}&culture={3}&uiculture={4}','','status=no,width=650px,height=550px,center=yes')",
                        PathUtil.ShowMessageAttachmentUrl, attachmentData.MessageInstanceId,
                        attachmentData.Id, GlobalizationInfo.Current.Culture.Name, GlobalizationInfo.Current.UICulture.Name);

            return linkButton;
        }
		
		#endregion

        #region Control State Handling
		
		protected override void OnPreRender(EventArgs e)
        {
            // The fill step runs only on the first pass through this control; later postbacks skip
            // it because IsInitialized is already true.
            if (!IsInitialized)
            {
                if (Model == null)
                {
                    Visible = false;
                }
                else
                {
                    ((ITextControl)subjectRow.Cells[0].Controls[0]).Text = Model.SubjectTitle + ":";
                    ((ITextControl)subjectRow.Cells[1].Controls[0]).Text = Model.Subject;
                    // The trailing space lets the "+=" in PrepareControlForRendering produce
                    // "messageSubjectTitleCell messageDetailsCell". The other detail cells end up
                    // with just "messageDetailsCell".
                    subjectRow.Cells[1].CssClass = "messageSubjectTitleCell" + " ";

                    ((ITextControl)fromRow.Cells[0].Controls[0]).Text = Model.FromTitle + ":";
                    ((ITextControl)fromRow.Cells[1].Controls[0]).Text = Model.From;

                    ((ITextControl)toRow.Cells[0].Controls[0]).Text = Model.ToTitle + ":";
                    ((ITextControl)toRow.Cells[1].Controls[0]).Text = Model.To;

                    ((ITextControl)dateRow.Cells[0].Controls[0]).Text = Model.DateTitle + ":";
                    ((ITextControl)dateRow.Cells[1].Controls[0]).Text = Model.Date;

                    // The attachments row is hidden when the list is null or empty. Otherwise only
                    // its title is set here, because the links were added in CreateChildControls.
                    if (Model.Attachments != null && Model.Attachments.Count > 0)
                    {
                        ((ITextControl)attachmentsRow.Cells[0].Controls[0]).Text = Model.AttachmentsTitle + ":";
                    }
                    else
                    {
                        attachmentsRow.Visible = false;
                    }

                    // A null body becomes empty text. Plain text is encoded and wrapped in pre so
                    // its line breaks and spacing show. Every other format is passed through
                    // CreateMessageView.SimpleGetSafeHtmlFragment before it is used as inner HTML.
                    string body = Model.Body == null ? "" : Model.Body;
                    body = Model.BodyFormat == MessageFormat.PlainText ? "<pre>" + HttpUtility.HtmlEncode(body) + "</pre>" : CreateMessageView.SimpleGetSafeHtmlFragment(body);
                    bodyControl.InnerHtml = body;
                }

                IsInitialized = true;
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Styling is applied here on every request, after OnPreRender has filled the values.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            PrepareControlForRendering();

            base.Render(writer);
        }

        protected virtual void PrepareControlForRendering()
        {
            messageTable.CssClass = "messageContentTable";
            messageTable.CellPadding = messageTable.CellSpacing = 0;

            bodyCell.ColumnSpan = 2;
            bodyControl.Attributes.Add("class", "messageBodyContent");

            for (int i = 0; i < messageTable.Rows.Count; i++)
            {
                TableRow row = messageTable.Rows[i];
                // Only the five detail rows have two cells. The spacer row and the body row have
                // one cell each, so they keep their own classes.
                if (row.Cells.Count == 2)
                {
                    row.CssClass = "messageDetailsRow";
                    row.Cells[0].CssClass = "messageDetailsTitleCell";
                    row.Cells[1].CssClass += "messageDetailsCell";
                }
            }

            // Only WebControl children are styled. That matches the attachment LinkButtons but not
            // the Literal in the same cell, which derives from Control.
            if (attachmentsRow.Cells[1] != null)
            {
                foreach (WebControl control in attachmentsRow.Cells[1].Controls.OfType<WebControl>())
                {
                    control.CssClass = "messageAttachemntCell";
                }
            }

            emptyRow.CssClass = "messageDetailsRow";

            emptyCell.ColumnSpan = 2;
            // The non-breaking space gives the spacer row content, so it renders with height.
            emptyCell.Controls.Add(new LiteralControl("&nbsp;"));
            emptyCell.Style.Add("width", "100%");
            emptyCell.CssClass = "messageDetailsCell";
        }
		
		#endregion

        /// <summary>
        /// The dialog URL points at the runtime dialog page and names this view in the query
        /// string. The message id comes from the active controller and is formatted with the
        /// invariant culture. The cast result is used directly, so the active controller must be a
        /// MessageController.
        /// </summary>
        WebDialogWindowOptions IWebDialogWindowOptionsProvider.GetWindowOptions(IServiceProvider serviceProvider)
        {
            WebDialogWindowOptions options = new WebDialogWindowOptions();

            MessageController controller = serviceProvider.GetService<IWorkflowExplorer>().ActiveController as MessageController;

            options.Url = PathUtil.RuntimeDialogUrl;
            options.QueryString["messageInstanceId"] = controller.MessageInstanceId.ToString(CultureInfo.InvariantCulture);
            options.QueryString["view"] = "MessageDetailsView";
            options.QueryString["culture"] = GlobalizationInfo.Current.Culture.Name;
            options.QueryString["uiculture"] = GlobalizationInfo.Current.UICulture.Name;

            options.Width = Unit.Pixel(650);
            options.Height = Unit.Pixel(550);
            options.ShowStatusBar = false;
            options.Center = true;

            return options;
        }

        /// <summary>
        /// Title and HeaderText both return the model's WindowTitle.
        /// </summary>
        string IWebDialogWindow.Title
        {
            get
            {
                return this.Model.WindowTitle;
            }
        }

        string IWebDialogWindow.HeaderText
        {
            get
            {
                return this.Model.WindowTitle;
            }
        }

        /// <summary>
        /// The same image is used for left-to-right and right-to-left layouts.
        /// </summary>
        string IWebDialogWindow.HeaderImage
        {
            get
            {
                return "message.png";
            }
        }

        string IWebDialogWindow.HeaderRtlImage
        {
            get
            {
                return "message.png";
            }
        }
    }
}
