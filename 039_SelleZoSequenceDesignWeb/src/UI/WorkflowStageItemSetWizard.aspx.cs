/*
 * Code-behind for a dialog that creates or edits a workflow stage item set. On first load it gives
 * the editor the stored set, unless the set is new, and tells it whether the set is new. On OK it
 * validates the page, saves through the editor and closes the dialog, returning the set's id.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Stages;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowStageItemSetWizard : WorkflowPage
	{
		private WorkflowStageSetItemsEditor Editor
		{
			// Looked up by control id on the wizard's active page on every access.
			get { return WizardForm.ActivePage.FindControl<WorkflowStageSetItemsEditor>("WorkflowStageItemSetEditor"); }
		}

		private WorkflowStageItemSetWizardOptions options;

		private WorkflowStageItemSetWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					// Parsed from the current query string once per request and then reused.
					options = new WorkflowStageItemSetWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				if (!Options.IsNew)
				{
					WorkflowStageItemSetManager workflowStageItemSetManager = new WorkflowStageItemSetManager(Engine);
					Editor.WorkflowStageItemSet = workflowStageItemSetManager.GetStageItemSet(Options.StageSetId);
				}
				Editor.IsNew = Options.IsNew;
			}

			base.OnLoad(e);
		}

		protected void OnOkButtonClick(object sender, EventArgs e)
		{
			Page.Validate();

			if (!Page.IsValid) return;

			try
			{
				Editor.Save();
			}
			catch (Exception ex)
			{
				// A failed save shows an alert and leaves the dialog open.
				GetService<IUIService>().ShowError(ex.Message);
				return;
			}

			// The id is script-encoded before it goes into the startup script that sets
			// window.returnValue.
			Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "close",
				"window.returnValue=" + AntiXss.JavaScriptEncode(Editor.WorkflowStageItemSet.Id.ToString(), true) + "; top.closeDialog(window);",
				true);
		}
	}
}
