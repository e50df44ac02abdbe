/*
 * Edits a list of message headers in a grid on a modal designer page. The list is kept in view
 * state. On first access it is filled from the object passed in the dialog's request query, and it
 * is bound to the grid on every pre-render. Each postback handler first copies the grid's text
 * boxes back into the list and only then adds or removes an entry, so values typed before the
 * click are kept. The finished list is returned as a Base64 string of its binary serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
	public class MessageHeaders : MessageDesignerView
	{
		#region Controls

	    protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView gvHeader;
		protected LinkButton addHeaderButton;

		#endregion

        #region Properties

        /// <summary>
        /// Every read goes through EnsureHeaders, so the first access on a request fills view state
        /// before the typed lookup runs.
        /// </summary>
        protected List<MessageHeader> HeaderCollection
        {
            get
            {
                EnsureHeaders();
                return ViewState.Get<List<MessageHeader>>("HeaderCollection");
            }
        }

		#endregion

		#region Methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The handler is attached here so that it is in place before the DataBind in
            // OnPreRender raises row events.
            gvHeader.RowDataBound += OnHeaderGridRowDataBound;
        }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

		    if (!Initialized)
		    {
		        Initialized = true;
		    }

			// Binding again after the postback handlers have run makes the grid show the list as
			// it stands after an add or remove.
			gvHeader.DataSource = HeaderCollection;
			gvHeader.DataBind();
		}

		protected void OnHeaderGridRowDataBound(object sender, GridViewRowEventArgs e)
		{
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var currentHeader = (MessageHeader)e.Row.DataItem;

                var headerNameTextBox = e.Row.FindControl<TextBox>("headerNameTextBox");
                var headerValueTextBox = e.Row.FindControl<TextBox>("headerValueTextBox");
                var valueExpressionButton = e.Row.FindControl<Button>("valueExpressionButton");
                var removeButton = e.Row.FindControl<ImageButton>("removeButton");

                headerNameTextBox.Text = currentHeader.Name;
                // The value box is read-only in the browser because its text is written by the
                // expression wizard through ClientValueControl.
                headerValueTextBox.Attributes.Add("readonly", "readonly");
                headerValueTextBox.Text = (currentHeader.Value ?? string.Empty).ToString();

                // The row's position in the list becomes the remove button's argument, so the
                // third header gives "2". LastIndexOf finds the entry using MessageHeader's
                // equality.
                var rowId = HeaderCollection.LastIndexOf(currentHeader).ToString();
                removeButton.CommandArgument = rowId;

                var options = new WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity)
                {
                    CancelPostBack = true,
                    PageTitle = "Message Activity Wizard",
                    WizardTitle = "Edit Message Headers",
                    ExpressionFormat = SqExpressionFormat.String,
                    ValidateOnClose = true,
                    ValidateEmptyExpression = true,
                    ClientValueControl = headerValueTextBox.ClientID,
                    ExpressionType = TypeCode.Object
                };

                // Clicking opens the wizard in the browser, and CancelPostBack keeps the button
                // from posting back.
                valueExpressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
            }
		}

		protected void OnHeaderRowCommand(object sender, GridViewCommandEventArgs e)
		{
			SaveListHeaders();

            if (e.CommandName == "Remove")
            {
                var currentIndex = 0;
                // If the argument does not parse, the index stays 0, and the count check skips any
                // index past the end of the list.
                int.TryParse(e.CommandArgument.ToString(), out currentIndex);
                if (HeaderCollection.Count > currentIndex)
                {
                    HeaderCollection.RemoveAt(currentIndex);
                }
            } 
		}

        protected void OnAddHeaderClick(object sender, EventArgs e)
        {
            SaveListHeaders();

            HeaderCollection.Add(new MessageHeader());
        }

		internal override string GetSerializeObject()
		{
			// The grid is copied into the list first so the serialized output includes edits that
			// have not been saved yet.
			SaveListHeaders();
       
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, HeaderCollection);
                stream.Flush();
                stream.Position = 0;

                return Convert.ToBase64String(stream.ToArray());
            }
		}


	    private void EnsureHeaders()
	    {
	        if (ViewState["HeaderCollection"] == null)
	        {
	            var options = new ShowModalDialogOptions(this, Request.Url.Query);
	            if (options.Object != null)
	            {
	                var headers = options.Object as List<MessageHeader>;
                    ViewState.Set("HeaderCollection", headers);
	            }
	        }
	    }

		private void SaveListHeaders()
		{
		    // Grid rows are matched to list entries by position, which relies on the grid having
		    // been bound from this same list.
		    for(int i = 0; i < gvHeader.Rows.Count; i++)
		    {
		        var header = HeaderCollection[i];
                var gridViewRow = gvHeader.Rows[i];

                var headerNameTextBox = gridViewRow.FindControl<TextBox>("headerNameTextBox");
                var headerValueTextBox = gridViewRow.FindControl<TextBox>("headerValueTextBox");

                header.Name = headerNameTextBox.Text;
                // The text box's text is wrapped as an expression object and replaces the header's
                // previous Value.
                header.Value = SqExpression.Object(headerValueTextBox.Text);
		    }
		}

		#endregion
	}
}
