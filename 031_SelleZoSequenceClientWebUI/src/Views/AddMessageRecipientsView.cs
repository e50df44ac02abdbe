using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Globalization;
using System.Collections.ObjectModel;
using System.Globalization;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
	/// <summary>
	/// View for add message workflow recipients.
	/// </summary>
	[WebDialogWindowOptions(typeof(AddMessageRecipientsView))]
	public class AddMessageRecipientsView: Panel, INamingContainer, IAddMessageRecipientsUIView, IWebDialogWindowOptionsProvider, IWebDialogWindow
	{
		RecipientPickerTextBox recipientsTextBox;
		ValidationSummary validationSummary;
		Button submitButton;
		Button cancelButton;

		AddMessageRecipientsViewModel model;

		/// <summary>
		/// Gets or sets model object.
		/// </summary>
		/// <returns>Model object.</returns>
		public object DataContext 
		{ 
			set
			{
				// The "as" cast leaves model null for another type, and the later members then
				// throw on use.
				model = value as AddMessageRecipientsViewModel;
			}

			get
			{
				return model;
			}
		}

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain.
		/// </summary>
		protected override void CreateChildControls()
		{
			//
			// Create the recipients panel.
			//
			recipientsTextBox = new RecipientPickerTextBox();
			recipientsTextBox.ID = "RecipientPickerTextBox";
			// Children are built from the model, so DataContext must be set before
			// CreateChildControls runs.
			recipientsTextBox.ImageUrl = PathUtil.ThemePath + "/WorkflowExplorer/Images/" + model.TitleImage;
			recipientsTextBox.ImageTooltip = model.ChooseRecipientsToolTip;
			recipientsTextBox.TextBoxMode = TextBoxMode.MultiLine;
			recipientsTextBox.Text = model.RecipientTextBoxLabel;
			recipientsTextBox.InModal = true;
			recipientsTextBox.PickerDialogOptions = new WebDialogWindowOptions
			{
				Resizable = false,
				Height = Unit.Pixel(600),
				Width = Unit.Pixel(750),
				ShowStatusBar = false
			};
			Controls.Add(recipientsTextBox);

			//
			// Create the button panel.
			//
			Panel panel = new Panel();
			panel.CssClass = "weViewPanel";
			Controls.Add(panel);

			submitButton = new Button();
			submitButton.ID = "SubmitButton";
			submitButton.Text = model.SubmitButtonText;
			submitButton.ToolTip = model.SubmitButtonTooltip;
			submitButton.Click += new EventHandler(OnSubmitButtonClick);
			submitButton.CssClass = "weViewButton primary";
			panel.Controls.Add(submitButton);

			cancelButton = new Button();
			cancelButton.Text = model.CancelButtonText;
			cancelButton.ToolTip = model.CancelButtonTooltip;
			cancelButton.ID = "CancelButton";
			// Closing is done only on the client; returning false stops the postback, so no server
			// handler runs for cancel.
			cancelButton.OnClientClick = "CloseRadWindow(); return false;";
			cancelButton.CssClass = "weViewButton cancel";
			panel.Controls.Add(cancelButton);

			SetupValidation();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			Page.Title = model.WindowTitleText;

			// The picker URL is set only on the first request and relies on the text box keeping
			// it across postbacks.
			if(!Page.IsPostBack)
			{
				ActivityInstanceResolutionService actInstance = new ActivityInstanceResolutionService(model.ActivityInstance.Id, model.ActivityInstance.WorkflowInstanceId);
				recipientsTextBox.RecipientPickerUrl = string.Format(PathUtil.LayoutsVirtualPath + "ChooseRecipients.aspx?{0}", actInstance.BaseQuery);
			}

			// Registered on every request because the cancel and submit scripts call
			// CloseRadWindow, which comes from this script.
			Page.ClientScript.RegisterClientScriptResource(this.GetType(), "SelleZo.Sequence.Client.Web.UI.Script.ModalWindow.js");

			base.OnPreRender(e);
		}

		/// <summary>
		/// Renders View in specified HTML text writer.
		/// </summary>
		/// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			if(GlobalizationInfo.Current.IsRightToLeft)
			{
				CssClass = "weView weViewRtl";
			}
			else
			{
				CssClass = "weView";
			}

			base.Render(writer);
		}

		#region Event handlers

		/// <summary>
		/// Handles <see cref="Button.Click"/> event of the submit button.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		void OnSubmitButtonClick(object sender, EventArgs e)
		{
			// The selection is copied into a new collection so the model does not share the text
			// box's list.
			model.Recipients = new ObservableCollection<Recipient>(recipientsTextBox.Recipients);
			model.Submit.Execute(null);

			if(!model.IsSubmitFaulted)
			{
				// On success the dialog closes and passes dialogResult 'Ok' to the caller.
				ScriptManager.RegisterStartupScript(this, this.GetType(), "dialogResult", "var oArg = new Object; oArg.dialogResult = 'Ok'; CloseRadWindow(oArg);", true);
			}
			else
			{
				// JavaScriptStringEncode escapes quotes and line breaks so the error text cannot
				// end the alert string early.
				ScriptManager.RegisterStartupScript(this, this.GetType(), "errorResult", string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(model.SubmitError)), true);
			}
		}

		#endregion

		#region Others

		/// <summary>
		/// Sets controls validator.
		/// </summary>
		void SetupValidation()
		{
			//
			// Recipients textbox.
			//
			recipientsTextBox.Required = true;
			// The text box, the submit button and the summary share one validation group; if the
			// names differ, submit would skip the required check.
			recipientsTextBox.RequiredErrorMessage = model.RequiredErrorMessage;
			recipientsTextBox.RequiredValidationGroup = "AddMessageRecipientsGroup";
			submitButton.ValidationGroup = "AddMessageRecipientsGroup";

			//
			// Summary info box.
			//
			validationSummary = new ValidationSummary();
			validationSummary.ID = "ValidationSummary";
			validationSummary.ValidationGroup = "AddMessageRecipientsGroup";
			// Errors show only as a message box, because the small dialog has no room for an
			// inline summary.
			validationSummary.ShowMessageBox = true;
			validationSummary.ShowSummary = false;
			Controls.Add(validationSummary);
		}

		#endregion

		#region IWebDialogWindow implementation

		string IWebDialogWindow.Title
		{
			get
			{
				return model.WindowTitleText;
			}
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
			get
			{
				return "AddRecipients.png";
			}
		}

		string IWebDialogWindow.HeaderRtlImage
		{
			get
			{
				return "AddRecipients.png";
			}
		}

		#endregion

		#region IWebDialogWindowOptionsProvider Implementation

		/// <summary>
		/// Gets the Window options.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <returns>The window options.</returns>
		WebDialogWindowOptions IWebDialogWindowOptionsProvider.GetWindowOptions(System.IServiceProvider serviceProvider)
		{
			WebDialogWindowOptions options = new WebDialogWindowOptions();
			// The active controller is assumed to be a MessageController; for any other type the
			// "as" cast gives null and the next line throws.
			MessageController controller = serviceProvider.GetService<IWorkflowExplorer>().ActiveController as SelleZo.Sequence.Client.Controllers.MessageController;

			options.Url = PathUtil.RuntimeDialogUrl;
			// The invariant culture keeps the id formatted the same under any server locale.
			options.QueryString["messageInstanceId"] = controller.MessageInstanceId.ToString(CultureInfo.InvariantCulture);
			options.QueryString["view"] = "AddMessageRecipientsView";
			options.Width = Unit.Pixel(420);
			options.Height = Unit.Pixel(280);

			return options;
		}

		#endregion
	}
}
