/*
 * Dialog that hosts the variables editor and saves its content into the host's workflow. OK runs
 * validation in stages, writes the editor's variables through an edit context, asks the opener to
 * reload its activities and closes the dialog; Cancel only closes it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Compatibility;
using SelleZo.Sequence.Design.Obs.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using Diagnostics = System.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Web.Utility;


namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowVariablesWizard : WorkflowPage
	{
		private WorkflowVariablesEditor Editor
		{
			// Looked up in the active wizard page on each read.
			get { return WizardForm.ActivePage.FindControl<WorkflowVariablesEditor>("WorkflowVariablesEditor"); }
		}

		protected override void CreateChildControls()
		{
			WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
			WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
		}

		#region Event Handlers

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			WizardForm.HeaderStyle.CssClass += " withTabs";
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			ScriptManager.RegisterClientScriptBlock(this, GetType(), "CancelPressed", "top.closeDialog(window)\n", true);
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			// The Global group runs only after default validation passes, and the later groups
			// only after Global passes.
			Page.Validate("Global");
			if (!Page.IsValid)
				return;

			// Both groups run before the single check, so their errors appear together.
			Page.Validate("OK");
			Page.Validate("Unique");

			if (!Page.IsValid)
				return;

			try
			{
				using (WorkflowEditContext context = Host.RequestEditContext())
				{
					Workflow workflow = (Workflow)context.RootWorkflowElement;
					Editor.SaveTo(workflow);

					context.SubmitChanges(WorkflowEditContextSubmitOptions.FullValidation | WorkflowEditContextSubmitOptions.DefinitionOnly,
						500);
				}
			}
			catch (Exception err)
			{
				// Returning keeps the dialog open with the error shown.
				GetService<IUIService>().ShowError(err.Message);
				return;
			}

			// The try/catch lets the dialog close even when the opener or its ReloadActs function
			// is not reachable.
			ScriptManager.RegisterClientScriptBlock(this, GetType(), "OKPressed", "try{window.opener.parent.ReloadActs();}catch(err){}\n" +
				"top.closeDialog(window);\n", true);

		}
		#endregion
	}
}
