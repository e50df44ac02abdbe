using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
	/// <summary>
	/// Represents a view for getting rollback confirmation.
	/// </summary>
	public class ActivityRollbackConfirmationView: Control, INamingContainer, IActivityRollbackConfirmationUIView
	{
		private Table notificationTable;
		private TableCell notificationImageCell;
		private TableCell notificationMessageCell;
		private Image notificationImage;
		private TableRow rollbackConfirmationRow;
		private Panel rollbackConfirmationPanel;
		private Panel forceRollbackButtonContainer;
		private Button forceRollbackButton;
		private Label rollbackConfirmationLabel;

		private ActivityRollbackConfirmationViewModel model;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActivityRollbackConfirmationView"/> class.
		/// </summary>
		public ActivityRollbackConfirmationView()
		{
		}

		/// <summary>
		/// Gets or sets model object.
		/// </summary>
		/// <returns>Model object.</returns>
		public object DataContext
		{
			set
			{
				model = (ActivityRollbackConfirmationViewModel)value;
				BranchOnly = model.BranchOnly;
			}

			get
			{
				return model;
			}
		}

		bool BranchOnly
		{
			get;
			set;
		}

		bool IsInitialized
		{
			set
			{
				ViewState.Set("IsInitialized", value);
			}

			get
			{
				return ViewState.Get<bool>("IsInitialized");
			}
		}

		string ImagesPath
		{
			get
			{
				return PathUtil.SharedResourcesVirtualPath + "Components/WorkflowExplorer/Images/";
			}
		}

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Clearing first keeps a second call from adding a duplicate set of children under the
			// same IDs.
			Controls.Clear();

			//
			// Create the information message area.
			//
			notificationTable = new Table();
			Controls.Add(notificationTable);
			
			TableRow tr = new TableRow();
			notificationTable.Rows.Add(tr);

			notificationImageCell = new TableCell();
			tr.Cells.Add(notificationImageCell);
			notificationImage = new Image();
			notificationImageCell.Controls.Add(notificationImage);

			notificationMessageCell = new TableCell();
			tr.Cells.Add(notificationMessageCell);

			//
			// Create the rollback confirmation panel.
			//
			rollbackConfirmationRow = new TableRow();
			notificationTable.Rows.Add(rollbackConfirmationRow);

			rollbackConfirmationRow.Cells.Add(new TableCell());
			
			TableCell messageCell = new TableCell();
			rollbackConfirmationRow.Cells.Add(messageCell);

			rollbackConfirmationPanel = new Panel();
			messageCell.Controls.Add(rollbackConfirmationPanel);

			rollbackConfirmationLabel = new Label();
			rollbackConfirmationPanel.Controls.Add(rollbackConfirmationLabel);

			forceRollbackButtonContainer = new Panel();
			rollbackConfirmationPanel.Controls.Add(forceRollbackButtonContainer);

			forceRollbackButton = new Button();
			// A fixed ID keeps the client name stable across postbacks, so the click is routed
			// back to this button and its handler.
			forceRollbackButton.ID = "ForceRollbackButton";
			forceRollbackButtonContainer.Controls.Add(forceRollbackButton);

			//
			// Connect events.
			//
			forceRollbackButton.Click += new EventHandler(OnForceRollbackButtonClick);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			// Prepare content during first rendering.
			if(!IsInitialized)
			{
				// This block runs only on the first render; later postbacks keep the texts and
				// visibility from view state, so the model need not hold these values again.
				ActivityRollbackConfirmationViewModel vm = model;
				notificationMessageCell.Text = vm.CancelReason;
				notificationImage.ImageUrl = ImagesPath + "notif_exclamation.gif";

				if(vm.SupportsForceRollback)
				{
					rollbackConfirmationLabel.Text = vm.ForceRollbackConfirmationText;
					forceRollbackButton.Text = vm.ForceRollbackButtonText;
				}
				else
				{
					//
					// Hide this bar if the activity doesn't support forced rollback.
					//
					rollbackConfirmationRow.Visible = false;
				}

				// Set after the content is filled so a postback skips this block and nothing
				// overwrites the restored state.
				IsInitialized = true;
			}

			base.OnPreRender(e);
		}

		/// <summary>
		/// Renders View in specified HTML text writer.
		/// </summary>
		/// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			PrepareControlForRendering();
			base.Render(writer);
		}

		#region Event handlers

		/// <summary>
		/// Handles <see cref="Button.Click"/> event of force rollback button.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		void OnForceRollbackButtonClick(object sender, EventArgs e)
		{
			ActivityRollbackConfirmationViewModel vm = model;
			vm.ForceRollback = true;
			// BranchOnly comes from view state, not from the model, because on a postback the
			// model may not carry the value set on the first request.
			vm.BranchOnly = BranchOnly;
			vm.Rollback.Execute(null);
		}

		#endregion

		#region Others

		/// <summary>
		/// Prepares the control for rendering.
		/// </summary>
		void PrepareControlForRendering()
		{
			notificationTable.CellPadding = 0;
			notificationTable.Style.Add("Width", "92%");
			notificationTable.Style.Add("border-top", "solid 1px #CADAFA");
			notificationTable.Style.Add("border-bottom", "solid 1px #CADAFA");
			notificationTable.Style.Add("font-family", "Tahoma");
			notificationTable.Style.Add("font-size", "11pt");
			// The value "#bold" is not valid for font-weight, so browsers drop it; the label below
			// sets bold on its own.
			notificationTable.Style.Add("font-weight", "#bold");
			notificationTable.Style.Add("color", "#00309C");
			notificationTable.Style.Add("background-color", "White");
			notificationTable.Style.Add("margin", "25px");
			notificationTable.Style.Add("margin-top", "45px");

			notificationImageCell.Style.Add("width", "28px");
			notificationImageCell.Attributes.Add("align", "center");
			notificationImage.GenerateEmptyAlternateText = true;
			notificationMessageCell.Style.Add("width", "100%");

			rollbackConfirmationPanel.Style.Add("padding", "10px 0px 10px 0px");

			// In right-to-left layouts the button is pushed to the left edge, mirroring the right
			// alignment used otherwise.
			if(GlobalizationInfo.Current.IsRightToLeft)
			{
				forceRollbackButtonContainer.Style.Add("text-align", "left");
			}
			else
			{
				forceRollbackButtonContainer.Style.Add("text-align", "right");
			}

			rollbackConfirmationLabel.Style.Add("display", "block");
			rollbackConfirmationLabel.Style.Add("font-weight", "bold");
			rollbackConfirmationLabel.Style.Add("font-size", "10pt");
			forceRollbackButtonContainer.Style.Add("padding-top", "20px");
			forceRollbackButton.Style.Add("background-image", "url(" + ImagesPath + "button_gradientNoFrame.gif)");
			forceRollbackButton.Style.Add("background-repeat", "repeat-x");
			forceRollbackButton.Style.Add("border", "solid 1px #b8dcfd");
			forceRollbackButton.Style.Add("color", "#00309c");
			forceRollbackButton.Style.Add("font-family", "Tahoma");
			forceRollbackButton.Style.Add("height", "23px");
			forceRollbackButton.Style.Add("padding-left", "20px");
			forceRollbackButton.Style.Add("padding-right", "20px");
		}

		#endregion

		#region View State

		/// <summary>
		/// Saves the state of the view.
		/// </summary>
		/// <returns>Returns an object that contains saved states.</returns>
		protected override object SaveViewState()
		{
			// BranchOnly is stored beside the base state as a two-element array; LoadViewState
			// reads it in the same order.
			object baseState = base.SaveViewState();

			// The property is read here, so a value restored from view state is kept when
			// DataContext is not set again on a postback.
			return new object[] { baseState, BranchOnly };
		}

		/// <summary>
		/// Loads View state.
		/// </summary>
		/// <param name="savedState">An object that represents the control state to be restored.</param>
		protected override void LoadViewState(object savedState)
		{
			object[] state = (object[])savedState;

			// A length check guards against state of another shape; in that case BranchOnly keeps
			// its default of false.
			if(state.Length == 2)
			{
				BranchOnly = (bool)state[1];
			}

			// The base state is always restored from the first slot, whether or not BranchOnly was
			// present.
			base.LoadViewState(state[0]);
		}

		#endregion
	}
}
