/*
 * Creates a new workflow from a one-page wizard and wraps it in a new workflow space. The finish
 * handler reads the name, alias and description boxes and the chosen permission mode from the
 * first wizard page, and registers the space with the design service. It then files the space
 * under a category and sets it as a solution's master workflow when the query string names them.
 * On success a client script passes the new workflow id and the category id to the hosting page;
 * any exception goes to the page's UI service instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class NewWorkflowWizard : SequencePage
	{
		/// <summary>
		/// Backing field for AuthorizationDefinition; created on first read, not in the
		/// constructor.
		/// </summary>
		private WorkflowSpaceAuthorizationDefinition authorizationDefinition;

		public WorkflowSpaceAuthorizationDefinition AuthorizationDefinition
		{
			// Each read goes through InitializeAuthorizationDefinition, so the first read creates
			// a default definition and later reads on the same page object return that same
			// instance.
			get { return InitializeAuthorizationDefinition(); }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The permission-type choice is offered only while the definition's mode is
			// NotDefined; for any other mode the panel is hidden.
			WizardForm.WizardPages[0].FindControl<Panel>("PermissionTypePanel")
				.Visible = AuthorizationDefinition.AuthorizationMode == WorkflowSpaceAuthorizationMode.NotDefined;
		}

		protected override void CreateChildControls()
		{
			// The handler is attached on every request because ASP.NET does not keep event wiring
			// across postbacks.
			WizardForm.FinishButtonClick += new System.EventHandler(OnFinishButtonClick);
		}

		private WorkflowSpaceAuthorizationDefinition InitializeAuthorizationDefinition()
		{
			authorizationDefinition = this.authorizationDefinition ?? new WorkflowSpaceAuthorizationDefinition();
			return authorizationDefinition;
		}

		private WorkflowSpaceAuthorizationMode GetSelectedAuthorizationMode()
		{
			// Stays 0 when the radio list has no selection or a non-numeric value, since TryParse
			// then fails, and the cast yields the enum member whose value is 0.
			int value = 0;
			RadioButtonList rbl = WizardForm.WizardPages[0].FindControl<RadioButtonList>("PermissionTypesRadioList");

			int.TryParse(rbl.SelectedValue, out value);
			return (WorkflowSpaceAuthorizationMode)value;
		}

		private void OnFinishButtonClick(object sender, System.EventArgs e)
		{
			// When any validator fails, nothing is created and no script is sent.
			if (Page.IsValid)
			{
				TextBox txtName = WizardForm.WizardPages[0].FindControl<TextBox>("txtWorkflowName");
				TextBox txtAlias = WizardForm.WizardPages[0].FindControl<TextBox>("txtWorkflowAlias");
				TextBox txtDescription = WizardForm.WizardPages[0].FindControl<TextBox>("txtWorkflowDescription");

				try
				{
					IWorkflowDesignService workflowDesignService = GetService<IWorkflowDesignService>();
					IAdministrationService adminService = GetService<IAdministrationService>();

					// If either service cannot be resolved, the click does nothing visible.
					if (workflowDesignService != null && adminService != null)
					{
						Workflow newWorkflow = WorkflowDesignUtil.CreateWorkflow(txtName.Text, txtAlias.Text,
							txtDescription.Text);

						WorkflowSpace workflowSpace = new WorkflowSpace();
						workflowSpace.Name = newWorkflow.Name;
						workflowSpace.Authorization.AuthorizationMode = this.GetSelectedAuthorizationMode();
						workflowSpace.Workflows.Add(newWorkflow);
						// The space must be added before the category and solution steps, which
						// refer to it through newWorkflow.Space.Id.
						workflowDesignService.AddWorkflowSpace(workflowSpace);

						Guid categoryId = Guid.Empty;
						// When the categoryId query value is absent, categoryId stays Guid.Empty,
						// which is also excluded explicitly; the closing script still receives it.
						if (!string.IsNullOrEmpty(Request.QueryString["categoryId"]) &&
							GuidUtil.TryParse(Request.QueryString["categoryId"], out categoryId) &&
							categoryId != Guid.Empty)
						{
							adminService.AddWorkflowSpaceToCategory(
									newWorkflow.Space.Id,
									categoryId
								);
						}

						Guid solutionId;
						Solution solution;
						if (!string.IsNullOrEmpty(Request.QueryString["solutionId"]) &&
							GuidUtil.TryParse(Request.QueryString["solutionId"], out solutionId) &&
							workflowDesignService.TryGetSolution(solutionId, out solution))
						{
							// Disposing the context ends the edit session; the new space becomes
							// the solution's master workflow and is submitted with full
							// validation, definition only.
							using (WorkflowEditContext context = workflowDesignService.RequestEditContext(solution))
							{
								((Solution)context.RootWorkflowElement).MasterWorkflow =
									new ActiveWorkflowReference(newWorkflow.Space.Id);

								context.SubmitChanges(WorkflowEditContextSubmitOptions.FullValidation | WorkflowEditContextSubmitOptions.DefinitionOnly,
									0);
							}
						}

						// The try/catch inside the script lets a host page without
						// onAddingWorkflowCompleted ignore the call.
						ScriptManager.RegisterClientScriptBlock(this, GetType(), "OKPressed", "try{onAddingWorkflowCompleted(\"" + newWorkflow.Id + "\", \"" + categoryId + "\");}catch(err){}\n", true);
					}

				}
				catch (Exception err)
				{
					((IUIService)this).ShowError(err);
				}
			}

		}
	}
}
