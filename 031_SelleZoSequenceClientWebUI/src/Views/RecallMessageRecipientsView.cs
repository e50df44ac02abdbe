/*
 * Builds a modal dialog where the user picks recipients to recall a message from, then passes them
 * to the view model's Submit command. DataContext must be set before CreateChildControls, which
 * reads labels and image names from the model. The picker box, the submit button and the
 * validation summary share one validation group. The picker URL and the page title are set in
 * OnPreRender rather than when the controls are built. After submit, a startup script either
 * closes the window with an Ok result or shows the error in an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Client.Web.UI.Controls;
using System.Resources;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Web.UI.Views.Services;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Web.Diagnostics;

using SelleZo.Sequence.Bindings;
using SelleZo.Sequence.Client.Controllers;
using System.Globalization;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
	[WebDialogWindowOptions(typeof(RecallMessageRecipientsView))]
	public class RecallMessageRecipientsView : Panel, IRecallMessageRecipientsUIView, IUIView, IWebDialogWindowOptionsProvider, IWebDialogWindow, INamingContainer
	{

		private RecipientPickerTextBox recipientsTextBox;
		private ValidationSummary validationSummary;
		private Button submitButton;
		private Button cancelButton;
		/// <summary>
		/// Holds null when DataContext is given any other type, since the setter uses an "as" cast.
		/// </summary>
		private RecallMessageRecipientsViewModel model;

		/// <summary>
		/// Gets or sets the context data for the UI view.
		/// </summary>
		/// <value>The context data for the UI view.</value>
		public object DataContext
		{
			get { return model; }
			set { model = value as RecallMessageRecipientsViewModel; }
		}

		protected override void CreateChildControls()
		{
			
			recipientsTextBox = new RecipientPickerTextBox();
			recipientsTextBox.ID = "RemovedRecipients";
			// The image name from the model is resolved under the theme's WorkflowExplorer image
			// folder.
			recipientsTextBox.ImageUrl = PathUtil.ThemePath + "WorkflowExplorer/Images/" + model.ChooseRecipientImageUrl;
			recipientsTextBox.ImageTooltip = model.ChooseRecipientsButtonText;
			recipientsTextBox.TextBoxMode = TextBoxMode.MultiLine;
			recipientsTextBox.Text = model.RecipientTextBoxLabel;
			recipientsTextBox.InModal = true;
			// Pixel sizes for the picker dialog, not for this recall dialog.
			recipientsTextBox.PickerDialogOptions = new WebDialogWindowOptions
			{
				Resizable = false,
				Height = Unit.Pixel(490),
				Width = Unit.Pixel(460),
				ShowStatusBar = false
			};
			

			Controls.Add(recipientsTextBox);

			Panel buttonsRow = new Panel();
			buttonsRow.CssClass = "weViewPanel";
			Controls.Add(buttonsRow);

			submitButton = new Button();
			submitButton.Text = model.SubmitButtonText;
			submitButton.ToolTip = model.SubmitButtonTooltip;
			submitButton.ID = "SubmitButton";
			submitButton.CssClass = "weViewButton primary";
			// Attached each time the controls are built so the postback click reaches
			// OnSubmitButtonClick.
			submitButton.Click += OnSubmitButtonClick;
			buttonsRow.Controls.Add(submitButton);

			cancelButton = new Button();
			cancelButton.Text = model.CancelButtonText;
			cancelButton.ToolTip = model.CancelButtonTooltip;
			cancelButton.ID = "CancelButton";
			// Closes the window on the client; returning false stops the postback.
			cancelButton.OnClientClick = "CloseRadWindow(); return false;";
			cancelButton.CssClass = "weViewButton cancel";
			buttonsRow.Controls.Add(cancelButton);

			SetupValidation();
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Initialize the modal dialog properties.

			Page.Title = model.WindowTitleText;

			// The picker URL is assigned only on the first request; on postbacks this method does
			// not set it again. canSelectAll=false is passed to the recipient tree view.
			if (!Page.IsPostBack)
			{
				recipientsTextBox.RecipientPickerUrl = string.Format(
				"{0}?messageInstanceId={1}&view=MessageRecipientsTreeView&canSelectAll=false",
				PathUtil.RuntimeDialogUrl, model.MessageInstanceId);
			}

			Page.ClientScript.RegisterClientScriptResource(GetType(),
				"SelleZo.Sequence.Client.Web.UI.Script.ModalWindow.js");

			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Set the CSS class to the same as the rest of the views because this view is rendered out of context.
			// Left to Right should be checked last, due to the fact that if the user preference is Right to Left and the user is in 
			// a Left to Right Culture we need to show the view as per the user preference.
			if (GlobalizationInfo.Current.IsRightToLeft)
				this.CssClass = "weView weViewRtl";
			else
				this.CssClass = "weView";

			base.Render(writer);
		}

		private void OnSubmitButtonClick(object sender, EventArgs e)
		{
			// Copy the selected values to the view model.

			model.RecalledRecipients = new ObservableCollection<Recipient>(recipientsTextBox.Recipients);

			// IsSubmitFaulted and SubmitError are read right after Execute returns to choose which
			// script to send.
			model.Submit.Execute(null);

			if (!model.IsSubmitFaulted)
			{
				// Registered against the picker box instead of this control; the type and key
				// still identify the script.
				ScriptManager.RegisterStartupScript(recipientsTextBox, GetType(), "dialogResult",
					"var oArg = new Object; oArg.dialogResult = 'Ok'; CloseRadWindow(oArg);", true);
			}
			else
			{
				// JavaScriptStringEncode escapes quotes so the error text stays inside the
				// single-quoted alert literal.
				ScriptManager.RegisterStartupScript(this, GetType(), "errorResult",
					string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(model.SubmitError)), true);
			}
		}

		private void SetupValidation()
		{
			recipientsTextBox.Required = true;
			recipientsTextBox.RequiredErrorMessage = model.RequiredErrorMessage;
			// The same group name is repeated on the submit button and the summary; they must
			// match for the submit click to validate the picker.
			recipientsTextBox.RequiredValidationGroup = "RecallMessageRecipientsGroup";

			submitButton.ValidationGroup = "RecallMessageRecipientsGroup";

			validationSummary = new ValidationSummary();
			validationSummary.ID = "ValidationSummary";
			validationSummary.ValidationGroup = "RecallMessageRecipientsGroup";
			validationSummary.ShowMessageBox = true;
			validationSummary.ShowSummary = false;

			Controls.Add(validationSummary);
		}

		string IWebDialogWindow.Title
		{
			get { return model.WindowTitleText; }
		}

		string IWebDialogWindow.HeaderText
		{
			get 
			{
				return model.WindowTitleText; 
			}
		}

		string IWebDialogWindow.HeaderImage
		{
			get { return "RecallMessage.png"; }
		}
		string IWebDialogWindow.HeaderRtlImage
		{
			get { return "RecallMessage.png"; }
		}

		/// <summary>
		/// For message instance id 42 this yields the runtime dialog URL with query
		/// messageInstanceId=42 and view=RecallMessageRecipientsView, sized 420 by 280 pixels.
		/// </summary>
		WebDialogWindowOptions IWebDialogWindowOptionsProvider.GetWindowOptions(IServiceProvider serviceProvider)
		{
			WebDialogWindowOptions windowOptions = new WebDialogWindowOptions();

			// Initialize model based on current controller context.
			var controller = serviceProvider.GetService<IWorkflowExplorer>().ActiveController as MessageController;
			
            windowOptions.Url = PathUtil.RuntimeDialogUrl;
			windowOptions.QueryString["messageInstanceId"] = controller.MessageInstanceId.ToString(CultureInfo.InvariantCulture);
			windowOptions.QueryString["view"] = "RecallMessageRecipientsView";
			windowOptions.Width = Unit.Pixel(420);
			windowOptions.Height = Unit.Pixel(280);

			return windowOptions;
		}
	}
}
