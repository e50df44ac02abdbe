/*
 * Wraps the roles editor in a wizard and saves only the role selection to the activity being
 * designed. OK and Finish share one handler: after page validation it requests an edit context,
 * has the editor with id RolesEditor on the active page save into the activity, and submits with
 * full validation on the definition only. Errors are shown to the user; success registers a script
 * that closes the window. Cancel writes a small page that closes the window and ends the response.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Workflows;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
	/// <summary>
	/// Specifies the roles assignment wizard for the Dynamic Task activity.
	/// </summary>
	public class RolesAssignmentWizard : ActivityPage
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
		protected WizardTemplatedPage rolesEditorPage;
		#endregion

		#region User Control Model

		/// <summary>
		/// When implemented in a derived class, creates child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			wizardForm.OkButtonClick += WizardFormOkButtonClick;
			// Finish reuses the OK handler, so either button saves the same way.
			wizardForm.FinishButtonClick += WizardFormOkButtonClick;
			wizardForm.CancelButtonClick += WizardFormCancelButtonClick;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Set just before rendering, after the event handlers of the request have run.
			rolesEditorPage.Title = "Roles Assignment";
			base.Render(writer);
		}
		#endregion

		#region Event Handlers

		void WizardFormCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write(("<html><head><script type=\"text/javascript\"><!--//\n"));
			Response.Write(("window.close()\n"));
			Response.Write(("\n//-->\n</script></head><body></body></html>"));
			// Response.End stops request processing, so none of the page's normal markup is
			// written after this close script.
			Response.End();
		}

		void WizardFormOkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			Activity activity;

			using (var editContext = Designer.RequestEditContext(out activity))
			{
				try
				{
					var editor = wizardForm.ActivePage.FindControl<DynamicTaskActivityRolesEditor>("RolesEditor");
					// The editor writes roles only once its own pre-render load has run; otherwise
					// the activity keeps the roles it had.
					editor.SaveTo(activity);

					editContext.SubmitChanges(WorkflowEditContextSubmitOptions.FullValidation | WorkflowEditContextSubmitOptions.DefinitionOnly);
				}
				catch (Exception ex)
				{
					// Display exception message to user.
					GetService<IUIService>().ShowError(ex.Message);
					return;
				}

				Page.ClientScript.RegisterStartupScript(typeof(Page), "close", "window.close();", true);
			}
		}
		#endregion
	}
}
