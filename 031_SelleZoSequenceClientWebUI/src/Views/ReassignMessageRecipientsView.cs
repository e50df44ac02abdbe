/*
 * Builds a modal dialog form where the user picks recipients to remove from a message and
 * recipients to add, then passes both lists to the view model's Submit command. DataContext must
 * be set before CreateChildControls runs, because that method reads labels, image names and ids
 * from the model without a null check. Two multiline recipient picker boxes, a submit/cancel
 * button row and a validation summary all share one validation group. After submit, a startup
 * script either closes the window with an Ok result or shows the error in an alert.
 * GetWindowOptions supplies the URL, query and size used to open this view as a dialog.
 */
using System;
using System.Globalization;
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
using System.Collections.ObjectModel;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Web.Diagnostics;
using SelleZo.Sequence.Client.Controllers;


namespace SelleZo.Sequence.Client.Web.UI.Views
{
	/// <summary>
	/// The attribute names this class as its own options provider; PropertiesView creates an
	/// instance from that type name and calls GetWindowOptions to build the window.open URL and
	/// features for a view cell.
	/// </summary>
	[WebDialogWindowOptions(typeof(ReassignMessageRecipientsView))]
	public class ReassignMessageRecipientsView : Panel, IReassignMessageRecipientsUIView, IUIView, IWebDialogWindowOptionsProvider, IWebDialogWindow, INamingContainer
    {

		/// <summary>
		/// Shared by both picker boxes, the submit button and the summary, so a submit click
		/// validates only these controls.
		/// </summary>
		private static readonly string validationGroupName = "reassignValidationGroup";
		private RecipientPickerTextBox removedTextBox;
		private RecipientPickerTextBox addedTextBox;
		private ValidationSummary validationSummary;
		private Button submitButton;
		private Button cancelButton;
		/// <summary>
		/// Holds null when DataContext is given any other type, because the setter uses an "as"
		/// cast.
		/// </summary>
		private ReassignMessageRecipientsViewModel model;

		/// <summary>
		/// Gets or sets the context data for the UI view.
		/// </summary>
		/// <value>The context data for the UI view.</value>
		public object DataContext
		{
			get { return model; }
			set { model = value as ReassignMessageRecipientsViewModel; }
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Set the CSS class to the same as the rest of the views because this view is rendered out of context.
			CssClass = "weView";

			// Built from the activity instance id and its workflow instance id; its BaseQuery is
			// appended to both picker URLs below.
			ActivityInstanceResolutionService resolutionService = new ActivityInstanceResolutionService(
				model.ActivityInstance.Id, model.ActivityInstance.WorkflowInstanceId);

			// Row 1
			removedTextBox = new RecipientPickerTextBox();
			removedTextBox.Text = model.RemovedRecpientsTextBoxLabel;
			removedTextBox.ID = "RemovedRecipientTextBox";
			removedTextBox.ImageUrl = PathUtil.ThemePath + "WorkflowExplorer/Images/" + model.ChooseRecipientImageUrl;
			removedTextBox.ImageTooltip = model.ChooseRecipientsButtonText;
			removedTextBox.TextBoxMode = TextBoxMode.MultiLine;
			removedTextBox.InModal = true;
			// The removed-recipients picker opens the runtime dialog page with the
			// MessageRecipientsTreeView view for this message, while the added-recipients picker
			// opens ChooseRecipients.aspx under the layouts path.
			removedTextBox.RecipientPickerUrl = string.Format(
				"{0}?messageInstanceId={1}&view=MessageRecipientsTreeView&{2}",
				PathUtil.RuntimeDialogUrl, model.MessageInstance.Id, resolutionService.BaseQuery);
			// Pixel sizes for the picker dialog, separate from this dialog's own 420 by 400 size
			// in GetWindowOptions.
			removedTextBox.PickerDialogOptions = new WebDialogWindowOptions
			{
				Resizable = false,
				Height = Unit.Pixel(490),
				Width = Unit.Pixel(460),
				ShowStatusBar = false
			};

			Controls.Add(removedTextBox);

			// Row 2
			addedTextBox = new RecipientPickerTextBox();
			addedTextBox.Text = model.AddedRecpientsTextBoxLabel;
			addedTextBox.ID = "AddedRecipientsTextBox";
			addedTextBox.ImageUrl = PathUtil.ThemePath + "WorkflowExplorer/Images/" + model.ChooseRecipientImageUrl;
			addedTextBox.ImageTooltip = model.ChooseRecipientsButtonText;
			addedTextBox.TextBoxMode = TextBoxMode.MultiLine;
			addedTextBox.InModal = true;
			addedTextBox.RecipientPickerUrl = string.Format(
				"{0}ChooseRecipients.aspx?{1}",
				PathUtil.LayoutsVirtualPath, resolutionService.BaseQuery);
			addedTextBox.PickerDialogOptions = new WebDialogWindowOptions
			{
				Resizable = false,
				Height = Unit.Pixel(600),
				Width = Unit.Pixel(750),
				ShowStatusBar = false
			};

			Controls.Add(addedTextBox);

			// Row 3
			Panel buttonsRow = new Panel();
			buttonsRow.CssClass = "weViewPanel";
			Controls.Add(buttonsRow);

			submitButton = new Button();
			submitButton.ID = "SubmitButton";
			submitButton.Text = model.SubmitButtonText;
			submitButton.ToolTip = model.SubmitButtonTooltip;
			// The handler is attached each time the controls are built, which is how the postback
			// click reaches OnSubmitButtonClick.
			submitButton.Click += OnSubmitButtonClick;
			submitButton.CssClass = "weViewButton primary";
			buttonsRow.Controls.Add(submitButton);

			cancelButton = new Button();
			cancelButton.ID = "CancelButton";
			cancelButton.Text = model.CancelButtonText;
			cancelButton.ToolTip = model.CancelButtonTooltip;
			// Closes the window on the client; returning false stops the button from posting back.
			cancelButton.OnClientClick = "CloseRadWindow(); return false;";
			cancelButton.CssClass = "weViewButton cancel";

			buttonsRow.Controls.Add(cancelButton);

			SetupValidation();
		}

		protected override void OnPreRender(EventArgs e)
		{
			// The embedded script is looked up through the RecipientPickerTextBox type, whereas
			// the recall view registers it through its own type.
			Page.ClientScript.RegisterClientScriptResource(typeof(RecipientPickerTextBox),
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

			model.RemovedRecipients = new ObservableCollection<Recipient>(removedTextBox.Recipients);
			// Each collection copies the picker's current recipients into a new list for the
			// model.
			model.AddedRecipients = new ObservableCollection<Recipient>(addedTextBox.Recipients);

			// IsSubmitFaulted and SubmitError are read right after Execute returns to choose which
			// script to send back.
			model.Submit.Execute(null);

			if (!model.IsSubmitFaulted)
			{
				// The Ok result object is passed to CloseRadWindow; the final true wraps the
				// script in script tags.
				ScriptManager.RegisterStartupScript(this, GetType(), "dialogResult",
					"var oArg = new Object; oArg.dialogResult = 'Ok'; CloseRadWindow(oArg);", true);
			}
			else
			{
				// JavaScriptStringEncode escapes quotes and line breaks so the error text stays
				// inside the single-quoted alert literal.
				ScriptManager.RegisterStartupScript(this, GetType(), "errorResult",
					string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(model.SubmitError)), true);
			}
		}

		private void SetupValidation()
		{
			removedTextBox.Required = true;
			removedTextBox.RequiredErrorMessage = model.RequiredRemoveErrorMessage;
			removedTextBox.RequiredValidationGroup = validationGroupName;

			addedTextBox.Required = true;
			addedTextBox.RequiredErrorMessage = model.RequiredAddErrorMessage;
			addedTextBox.RequiredValidationGroup = validationGroupName;

			submitButton.ValidationGroup = validationGroupName;

			validationSummary = new ValidationSummary();
			validationSummary.ID = "validationSummary";
			validationSummary.ValidationGroup = validationGroupName;
			// Validation errors appear as a browser message box rather than an inline list.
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
			get { return "ReassignMessage.png"; }
		}
		/// <summary>
		/// The same image is used for right-to-left layouts.
		/// </summary>
		string IWebDialogWindow.HeaderRtlImage
		{
			get { return "ReassignMessage.png"; }
		}


		/// <summary>
		/// For message instance id 42 this yields the runtime dialog URL with query
		/// messageInstanceId=42 and view=ReassignMessageRecipientsView, 420 by 400 pixels;
		/// PropertiesView adds "?" or "&amp;" before the query.
		/// </summary>
		WebDialogWindowOptions IWebDialogWindowOptionsProvider.GetWindowOptions(IServiceProvider serviceProvider)
		{
			WebDialogWindowOptions windowOptions = new WebDialogWindowOptions();

			// Initialize model based on current controller context.
			var controller = serviceProvider.GetService<IWorkflowExplorer>().ActiveController as MessageController;

			windowOptions.Url = PathUtil.RuntimeDialogUrl;
			windowOptions.QueryString["messageInstanceId"] = controller.MessageInstanceId.ToString(CultureInfo.InvariantCulture);
			windowOptions.QueryString["view"] = "ReassignMessageRecipientsView";
			windowOptions.Width = Unit.Pixel(420);
			windowOptions.Height = Unit.Pixel(400);

			return windowOptions;
		}
	}
}
