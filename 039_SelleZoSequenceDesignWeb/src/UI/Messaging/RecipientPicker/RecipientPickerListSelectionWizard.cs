/*
 * Dialog page built around a RecipientPickerListSelector. On the first render it titles the wizard
 * page and the browser page by the recipient type, which the selector reads from the query string.
 * The update button returns the selector's serialized recipients to the opener and closes the
 * dialog.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public class RecipientPickerListSelectionWizard : WorkflowPage
	{
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected WizardForm RecipientPickerListSelectionWizardForm;
		protected WizardTemplatedPage RecipientPickerListWizardPage;

		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set("Initialized", value); }
		}

		protected void OnUpdateButtonClick(object sender, EventArgs e)
		{
			var recipientsPickerListSelector = RecipientPickerListSelectionWizardForm.ActivePage.FindControl<RecipientPickerListSelector>("RecipientsPickerListSelector");
			// The payload is Base64, whose characters never include a double quote, so it can sit
			// inside the quoted JavaScript string. top.closeDialog then closes this window.
			ClientScript.RegisterClientScriptBlock(GetType(), "close", string.Format("window.returnValue = \"{0}\"; top.closeDialog(window);", recipientsPickerListSelector.GetSerializeObject()), true);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Initialized is kept in view state, so the titles are set on the first render only.
			if (!Initialized)
			{
				var recipientsPickerListSelector = RecipientPickerListSelectionWizardForm.ActivePage.FindControl<RecipientPickerListSelector>("RecipientsPickerListSelector");

				if (recipientsPickerListSelector != null)
				{
					switch (recipientsPickerListSelector.SelectedRecipientType)
					{
						case RecipientPickerListSelector.RecipientType.User:
							RecipientPickerListWizardPage.Title = "Select User Recipients";
							break;
						case RecipientPickerListSelector.RecipientType.Department:
							RecipientPickerListWizardPage.Title = "Select Department Recipients";
							break;
						case RecipientPickerListSelector.RecipientType.ProcessRole:
							RecipientPickerListWizardPage.Title = "Select Process Role Recipients";
							break;
						case RecipientPickerListSelector.RecipientType.EmployeeRole:
							RecipientPickerListWizardPage.Title = "Select Employee Role Recipients";
							break;
					}

					Title = RecipientPickerListWizardPage.Title;
				}

				Initialized = true;
			}
		}
	}
}
