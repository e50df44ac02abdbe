/*
 * Designer view that edits an email message's attachments as a grid of expression textboxes,
 * together with the compression options. The working list of ExpressionEmailAttachment items is
 * kept in ViewState and seeded once from Email.Attachments. Adding, deleting and editing a row
 * each change that list and then rebind the grid from it. OnPreRender loads the controls from
 * Email on the first render and sets Initialized. SaveTo writes the list and options back to an
 * EmailMessage only after that.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SelleZo.Sequence.Extensions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Net.Email;
using SelleZo.Sequence.Net.Email.Design.Web.UI;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public partial class EmailAttachments : EmailDesignerView
    {
        private List<ExpressionEmailAttachment> Attachments
        {
            get
            {
                // Seeds the ViewState entry on first access. After that, the ViewState list, not
                // Email.Attachments, is what the grid and SaveTo use.
                EnsureAttachments();
                return ViewState.Get<List<ExpressionEmailAttachment>>("Attachments");
            }
        }

        #region Public Methods

        /// <summary>
        /// Saves the attachment settings to the <see cref="EmailMessage"/>.
        /// </summary>
        /// <param name="workflowElement">The EmailMessage.</param>
        public override void SaveTo(EmailMessage workflowElement)
        {
            // Nothing is written until OnPreRender has loaded the controls, so an unrendered view
            // leaves the message untouched.
            if (Initialized)
            {
                base.SaveTo(workflowElement);

                // The working list holds only ExpressionEmailAttachment items, so clearing here
                // also removes attachments of any other type from the message.
                workflowElement.Attachments.Clear();

                foreach (ExpressionEmailAttachment attachment in this.Attachments)
                {
                    workflowElement.Attachments.Add(attachment);
                }

                workflowElement.CompressAttachments = this.CompressFileCheckBox.Checked;
                // A blank name falls back to "attachment". With compression off, the stored name
                // is always empty: the checkbox off with the name "docs" saves an empty string.
                var compressedFileName = this.CompressedFileNameTextBox.Text == string.Empty ? "attachment" : this.CompressedFileNameTextBox.Text;
                workflowElement.CompressedFileName = workflowElement.CompressAttachments ? compressedFileName : string.Empty;
            }
        }

        #endregion Public Methods

        #region Control Events

        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based
        /// implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Handlers are not kept between requests, so rows recreated on postback need
            // RetrieveRuntime hooked again. ItemDataBound hooks it only for rows that are bound in
            // the current request.
            foreach (GridDataItem item in this.AttachmentsGrid.Items)
            {
                var expressionTextbox = item.FindControl<ExpressionPickerTextBox>("ExpressionTextbox");
                expressionTextbox.RetrieveRuntime += OnExpressionTextboxRetrieveRuntime;
            }
        }

        /// <summary>
        /// OnPreRender
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // First render only, so later postbacks keep the checkbox, name and grid as the user
            // left them.
            if (!Initialized)
            {
                this.CompressFileCheckBox.Checked = this.Email.CompressAttachments;
                this.CompressedFileNameTextBox.Text = this.Email.CompressedFileName;
                this.AttachmentsGrid.DataSource = Attachments;
                this.AttachmentsGrid.DataBind();
                Initialized = true;
            }

            this.AttachmentsGrid.ClientSettings.ClientEvents.OnGridCreated = "OnAttachmentsGridCreated";

            // The client function first caps the table at the window width minus 100, then sizes
            // the first column to the table width minus 50 and makes its inputs 15 pixels
            // narrower. For example, a window of 1000 and a table of 1200 give a table of 900, a
            // column of 850 and inputs of 835. It then scrolls the grid's data area so the first
            // selected row is visible.
            ScriptManager.RegisterClientScriptBlock(this, base.GetType(), "OnAttachmentsGridCreated", @"function OnAttachmentsGridCreated(sender, eventArgs) {
   var table = $("".rgMasterTable"");
    var firstTDs = $("".rgRow td:first-child, .rgAltRow td:first-child"");

    var windowWidth = $(window).width();
    var tableWidth = $(table).width();

    if (windowWidth - 100 < tableWidth)
    {
        tableWidth = windowWidth - 100;
        $(table).width(tableWidth);
    }       
        
    var width = tableWidth - 50;            
    $("".rgHeader:first-child"").width(width);
    $(firstTDs).width(width);
    $("".rgMasterTable col:first-child"").width(width);    

    width = width - 15;
    $("".rgRow td:first-child .RadInput, .rgAltRow td:first-child .RadInput"").width(width);     
    
    var selectedRows = sender.get_masterTableView().get_selectedItems();
    
    if (selectedRows.length > 0)
    {
        var scrollArea = document.getElementById(sender.get_element().id + ""_GridData"");
        var row = selectedRows[0];
        
        //if the position of the selected row is below the viewable grid area  
        if (row) {
            if ((row.get_element().offsetTop - scrollArea.scrollTop) + row.get_element().offsetHeight + 20 > scrollArea.offsetHeight) {
                //scroll down to selected row  
                scrollArea.scrollTop = scrollArea.scrollTop + ((row.get_element().offsetTop - scrollArea.scrollTop) +
                row.get_element().offsetHeight - scrollArea.offsetHeight) + row.get_element().offsetHeight;
            }
            //if the position of the selected row is above the viewable grid area  
            else if ((row.get_element().offsetTop - scrollArea.scrollTop) < 0) {
                //scroll the selected row to the top  
                scrollArea.scrollTop = row.get_element().offsetTop;
            }
        }
    }
}", true);

            // With no attachments, the checkbox is disabled and cleared along with the name. This
            // runs after the first-render load, so it also overrides values read from Email.
            this.CompressFileCheckBox.Enabled = this.Attachments.Count() > 0;
            if (!this.CompressFileCheckBox.Enabled)
            {
                this.CompressFileCheckBox.Checked = false;
                this.CompressedFileNameTextBox.Text = string.Empty;
            }

            this.CompressedFileNameTextBox.Enabled = this.CompressFileCheckBox.Checked;

            // Registered under these names so client script can reach the grid and the compression
            // controls.
            this.RegisterControlOnClient(ScriptManager.GetCurrent(this.Page), "AttachmentsGrid", this.AttachmentsGrid);
            this.RegisterControlOnClient(ScriptManager.GetCurrent(this.Page), "CompressedFileNameTextBox", this.CompressedFileNameTextBox);
            this.RegisterControlOnClient(ScriptManager.GetCurrent(this.Page), "CompressFileCheckBox", this.CompressFileCheckBox);
        }
        #endregion Control Events


        /// <summary>
        /// Adds the attachment button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected void AddAttachmentButtonClick(object sender, EventArgs e)
        {
            // Nothing is added when validation fails, so an invalid row must be corrected before
            // another can be added. Rebinding makes the new row appear.
            if (Page.IsValid)
            {
                Attachments.Add(new ExpressionEmailAttachment());
                this.AttachmentsGrid.DataSource = Attachments;
                this.AttachmentsGrid.DataBind();
            }
        }

        /// <summary>
        /// Called on PostBack when selected item is deleted.
        /// </summary>
        /// <param name='sender'>Grid's instance.</param>
        /// <param name='e'>Event arguments.</param>
        protected void OnAttachmentsGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            // Only data rows map to list entries. The count check ignores an index past the end of
            // the list, and the grid is rebound either way.
            if (e.Item.ItemType == GridItemType.EditFormItem || e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                var itemIndex = e.Item.ItemIndex;

                if (Attachments.Count > itemIndex)
                {
                    Attachments.RemoveAt(itemIndex);
                }
            }

            this.AttachmentsGrid.DataSource = Attachments;
            this.AttachmentsGrid.DataBind();
        }

        /// <summary>
        /// Handles the ServerValidate event of the ExpressionCustomValidator.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The <see cref="System.Web.UI.WebControls.ServerValidateEventArgs" /> instance containing the event data.</param>
        protected void OnExpressionCustomValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            if (string.IsNullOrEmpty(args.Value))
            {
                args.IsValid = false;
                return;
            }

            var validator = (CustomValidator)source;

            // The textbox is looked up in the validator's own naming container, which is the same
            // grid row.
            var expressionTextbox = validator.NamingContainer.FindControl<ExpressionPickerTextBox>(validator.ControlToValidate);

            try
            {

                // An expression is accepted if it validates as a single Guid or as a sequence of
                // nullable Guids. A throw from either check counts as invalid.
                args.IsValid = expressionTextbox.ValidateExpression<Guid>() || expressionTextbox.ValidateExpression<IEnumerable<Guid?>>();
            }
            catch
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Called when [expression textbox text changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void OnExpressionTextboxTextChanged(object source, EventArgs args)
        {
            // Applied only when the page is valid, so a rejected expression never reaches the
            // list.
            if (Page.IsValid)
            {
                var textBox = (ExpressionPickerTextBox)source;
                // The textbox's naming container is its grid row. The row's ItemIndex is the
                // position in Attachments, because the grid is always bound from that list.
                var item = (GridDataItem)textBox.NamingContainer;
                var itemIndex = item.ItemIndex;
                if (Attachments.Count > itemIndex)
                {
                    Attachments[itemIndex].Expression = SqExpression.Object(textBox.ExpressionValue.ToString());
                }

                this.AttachmentsGrid.DataSource = Attachments;
                this.AttachmentsGrid.DataBind();
            }
        }

        #region Internal Events
        /// <summary>
        /// Handles the ItemDataBound event of the AttachmentsGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GridItemEventArgs"/> instance containing the event data.</param>
        protected void OnAttachmentsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.EditFormItem || e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                var attachment = (ExpressionEmailAttachment)e.Item.DataItem;
                var expressionTextbox = e.Item.FindControl<ExpressionPickerTextBox>("ExpressionTextbox");
                var deleteImageButton = e.Item.FindControl<ImageButton>("DeleteImageButton");
                // Fills the textbox from the attachment, leaving it empty when there is no
                // expression. Also hooks RetrieveRuntime for rows bound in this request.
                expressionTextbox.Text = attachment.Expression == null ? string.Empty : attachment.Expression.ToString();
                expressionTextbox.RetrieveRuntime += OnExpressionTextboxRetrieveRuntime;
                // Both client hooks call SelectRow with the grid's client ID and this row's index
                // before the wizard opens or the delete confirmation shows. Returning the confirm
                // result cancels the delete click when the user declines.
                expressionTextbox.OnClientBeforeExpressionWizardOpen = string.Format("SelectRow('{0}', {1});", this.AttachmentsGrid.ClientID, e.Item.ItemIndex);
                deleteImageButton.Attributes["onclick"] = string.Format("SelectRow('{0}', {1}); return confirm('Are you sure you want to delete this attachment?');", this.AttachmentsGrid.ClientID, e.Item.ItemIndex);
            }
        }

        #endregion Internal Events

        #region Internal Methods
        /// <summary>
        /// Handles the RetreiveRuntime event of the ExpressionTextbox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RetrieveExpressionArgumentsEventArgs"/> instance containing the event data.</param>
        protected void OnExpressionTextboxRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // Expression textboxes evaluate with the current Activity as their only runtime
            // argument.
            e.RuntimeArguments = new object[] { Activity };
        }
        #endregion Internal Methods

        #region

        private void EnsureAttachments()
        {
            // OfType keeps only the ExpressionEmailAttachment items, and ToList makes a separate
            // list, so grid edits reach the message only through SaveTo.
            if (this.ViewState.Get<List<ExpressionEmailAttachment>>("Attachments") == null)
            {
                this.ViewState.Set<List<ExpressionEmailAttachment>>("Attachments", this.Email.Attachments.OfType<ExpressionEmailAttachment>().ToList());
            }
        }
        #endregion
    }
}
