/*
 * Backs the page that adds a workflow stage set. The master page's add button is wired to a
 * handler that validates the page, has the stage editor save its items, and then redirects to the
 * data view page. Before rendering, the editor takes its text direction from the current user and
 * its header, button and label texts from the table resources. The stage container gets a
 * right-to-left class when that direction is not left-to-right.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Stages.Validation;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Stages.Tables
{
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public class AddWorkflowStages : TableAddBasePage
    {

		protected Label TableName;
	    protected HtmlGenericControl stageContainer;
	    protected WorkflowStageSetItemsEditor WorkflowStagesEditorControl;

		protected WorkflowStageSetItemsEditor WorkflowStagesEditor
		{
			get { return WorkflowStagesEditorControl; }
		}


		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// The master's client-side click script is emptied; the server-side add is handled by
			// OnAddButtonClick, which is subscribed on the next line.
			Master.InsertClientClick = string.Empty;
			Master.AddButtonClick += OnAddButtonClick;
		}
    
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Ltr is set before base.OnPreRender so that both the editor and the right-to-left
			// check below use the current user's direction.
			WorkflowStagesEditor.Ltr = ((AdministrationPage)Page).CurrentUser.CurrentUserInfo.Ltr;
			base.OnPreRender(e);

			if (!WorkflowStagesEditor.Ltr)
			{
				stageContainer.Attributes.Add("class", "stage-container-rtl");
			}

			WorkflowStagesEditor.NameHeaderColumn = Resources.RsText.Name;
			WorkflowStagesEditor.PercentageHeaderColumn = Resources.RsText.Percentage;
			WorkflowStagesEditor.AddOptionButtonText = Resources.RsText.AddStage;
			WorkflowStagesEditor.SetNameLabelText = Resources.RsText.Name;
		}

		protected override void SetTitles()
		{
			TableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.WorkflowStages);
		}

		protected override void SetStyles()
		{
			DesignUtils.RegisterStyleSheet(Page, "stagescss", "~/Web/UI/Resources/Styles/Stages/Stages.css");
		}

		protected void OnAddButtonClick(object sender, EventArgs e)
		{
			// Invalid input ends the handler without saving. On success the redirect leaves the
			// page, and any exception from saving or redirecting is shown through the UI service
			// instead.
			if (!Page.IsValid)
			{
				return;
			}

			try
			{
				WorkflowStagesEditor.Save();
				RedirectDataViewPage();
			}
			catch (Exception ex)
			{
				this.GetService<IUIService>().ShowError(ex);
			}
		}

		public new TableAddPage Master
		{
			get { return (TableAddPage)base.Master; }
		}
    }
}
