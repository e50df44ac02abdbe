/*
 * Shows the outcome of one deployment action as either a success panel or an error panel. Its
 * string properties read and write the labels directly. Callers set the element details and
 * messages, then call DisplaySuccess or DisplayFailure, which make the control visible and pick
 * the panel. The view-log button's click and command argument are exposed through the control.
 * When the button is shown, PreRender registers it for full postbacks.
 */
using System;
using System.Net.Mime;

using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	[Obsolete]
	public partial class ActionStatus : System.Web.UI.UserControl
	{
		public string SuccessMessage
		{
			get { return lblSuccessMessage.Text; }
			set { lblSuccessMessage.Text = value; }
		}

		public string FailureMessage
		{
			get { return lblFailureMessage.Text; }
			set { lblFailureMessage.Text = value; }
		}

		public string ErrorMessage
		{
			get { return lblErrorMessage.Text; }
			set
			{
				// The label text gets a prefix but the tooltip keeps the raw value, so the getter
				// returns the prefixed text: setting "Timeout" gives Text "Error Details: Timeout"
				// and ToolTip "Timeout".
				lblErrorMessage.Text = "Error Details: " + value;
				lblErrorMessage.ToolTip = value;
			}
		}

		public string ErrorInstruction
		{
			get { return lblErrorInststruction.Text; }
			set { lblErrorInststruction.Text = value; }
		}

		public string ElementType
		{
			get { return lblElementType.Text; }
			set { lblElementType.Text = value; }
		}

		public string ElementName
		{
			get { return lblElementName.Text; }
			set
			{
				// The name goes into both the success label and the error label, so it shows
				// whichever panel is visible.
				lblElementName.Text = value;
				lblElementName.ToolTip = value;
				lblElementNameError.Text = value;
				lblElementNameError.ToolTip = value;
			}
		}

		public string ElementStatus
		{
			get { return lblElementStatus.Text; }
			set { lblElementStatus.Text = value; }
		}

		public Unit Height
		{
			get { return pnlActionStatus.Height; }
			set
			{
				pnlActionStatus.Height = value;
				pnlActionStatus.Height = value;
			}
		}

		public string ErrorImageUrl
		{
			get { return imgError.ImageUrl; }
			set { imgError.ImageUrl = value; }
		}

		public string SuccessImageUrl
		{
			get { return imgSuccess.ImageUrl; }
			set { imgSuccess.ImageUrl = value; }
		}

		public bool ShowViewLogLink
		{
			get { return btnViewLog.Visible; }
			set
			{
				btnViewLog.Visible = value;
				// The error instruction label is shown and hidden together with the button.
				lblErrorInststruction.Visible = value;
			}
		}

		public event EventHandler ViewLogClick
		{
			add
			{
				// Handlers are attached to the button itself, so they receive the button as
				// sender.
				btnViewLog.Click += value;
			}
			remove
			{
				btnViewLog.Click -= value;
				btnViewLog.Click -= value;
			}
		}

		public string ViewLogCommandArgument
		{
			get { return btnViewLog.CommandArgument; }
			set
			{
				btnViewLog.CommandArgument = value;
				btnViewLog.CommandArgument = value;
			}
		}

		public void DisplaySuccess()
		{
			Visible = true;
			pnlSuccesMessage.Visible = true;
			pnlErrorMessage.Visible = false;
		}

		public void DisplayFailure(string errorMessage)
		{
			Visible = true;
			pnlSuccesMessage.Visible = false;
			pnlErrorMessage.Visible = true;
			// Set through the property so the "Error Details: " prefix and the tooltip are
			// applied.
			ErrorMessage = errorMessage;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (ShowViewLogLink)
			{
				// The button's click then runs as a full page postback rather than an asynchronous
				// one. This needs a ScriptManager on the page.
				ScriptManager.GetCurrent(Page).RegisterPostBackControl(btnViewLog);
			}
		}
	}
}
