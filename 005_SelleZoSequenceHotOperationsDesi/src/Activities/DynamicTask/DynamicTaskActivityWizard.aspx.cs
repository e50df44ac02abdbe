/*
 * Hosts the Dynamic Task editor inside a wizard form and commits its edits to the workflow being
 * designed. OK validates the page, requests an edit context for the activity, has the editor on
 * the active page save into it, and submits with full validation on the definition only. Success
 * or Cancel registers a script that closes the browser window. Any exception from saving or
 * submitting is shown to the user and leaves the window open.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Workflows;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
	/// <summary>
	/// Specifies the wizard for the Dynamic Task activity.
	/// </summary>
	public class DynamicTaskActivityWizard : ActivityPage
	{
		#region Private Properties
		private WorkflowElementDesigner<Activity> Designer
		{
			get
			{
				return Host.GetDesigner();
			}
		}
		#endregion

		#region User Interface
		protected WizardForm wizardForm;
		protected WizardTemplatedPage activityDetailsPage;
		#endregion

		#region User Control Model

		/// <summary>
		/// When implemented in a derived class, creates child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Handlers are wired on every request, since event subscriptions do not survive a
			// postback.
			wizardForm.OkButtonClick += WizardFormOkButtonClick;
			wizardForm.CancelButtonClick += WizardFormCancelButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			var style = wizardForm.HeaderStyle;

			// The leading space keeps " withTabs" separate from whatever header class is already
			// set.
			style.CssClass += " withTabs";
		}
		#endregion

		#region Event Handlers

		void WizardFormCancelButtonClick(object sender, EventArgs e)
		{
			Page.ClientScript.RegisterStartupScript(typeof(Page), "close", "window.close();", true);
		}

		private WizardTemplatedPage GetCurrentTemplatePage(Control control)
		{
			if (control is WizardTemplatedPage)
			{
				return control as WizardTemplatedPage;
			}

			if (control.Parent == null)
			{
				return null;
			}

			return GetCurrentTemplatePage(control.Parent);
		}

		void WizardFormOkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			Activity activity;

			// The edit context is disposed when the block exits, including on the early return
			// after an error.
			using (var editContext = Designer.RequestEditContext(out activity))
			{
				try
				{					
					// The editor must sit on whichever page is active when OK is clicked; if it is
					// not found there, the failure is caught below and shown to the user.
					wizardForm.ActivePage.FindControl<DynamicTaskActivityEditor>("dynamicTaskActivityEditor").SaveTo(activity);

					editContext.SubmitChanges(WorkflowEditContextSubmitOptions.FullValidation | WorkflowEditContextSubmitOptions.DefinitionOnly);
				}
				catch (Exception ex)
				{
					// Display exception message to user.
					GetService<IUIService>().ShowError(ex.Message);
					return;
				}

				// Registered only after SubmitChanges returned, so the window closes only on a
				// successful save.
				Page.ClientScript.RegisterStartupScript(typeof(Page), "close", "window.close();", true);
			}
		}
		#endregion
	}
}
