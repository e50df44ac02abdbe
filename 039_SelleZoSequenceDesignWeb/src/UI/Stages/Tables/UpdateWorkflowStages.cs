/*
 * Backs the page that edits an existing workflow stage set, identified by the inherited Id. On the
 * first request the set is read through a WorkflowStageItemSetManager built on the page engine and
 * handed to the stage editor. On each load the editor also gets the current user's text direction.
 * The master page's update button runs a handler that validates, saves through the editor and
 * redirects to the data view page, showing any exception through the UI service.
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

    public class UpdateWorkflowStages : TableUpdateBasePage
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
			Master.UpdateClientClick = string.Empty;
			Master.UpdateButtonClick += OnUpdateButtonClick;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The set is read from the manager only on the first request; postbacks such as the
			// update click do not reload it into the editor.
			if (!Page.IsPostBack)
			{
				var manager = new WorkflowStageItemSetManager(Engine);
				WorkflowStagesEditor.WorkflowStageItemSet = manager.GetStageItemSet(Id);
			}

			WorkflowStagesEditor.Ltr = ((AdministrationPage)Page).CurrentUser.CurrentUserInfo.Ltr;
		}

		protected override void SetStyles()
		{
			DesignUtils.RegisterStyleSheet(Page, "stagescss", "~/Web/UI/Resources/Styles/Stages/Stages.css");
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Ltr was already set during OnLoad, so it is known here when choosing the
			// right-to-left container class.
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
			TableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.UpdateTable, Resources.RsTableNames.WorkflowStages);
		}

		protected void OnUpdateButtonClick(object sender, EventArgs e)
		{
			// An invalid page returns before saving. An exception from Save or from the redirect
			// is passed to the UI service rather than propagated.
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

		public new TableUpdatePage Master
		{
			get { return (TableUpdatePage)base.Master; }
		}
    }
}
