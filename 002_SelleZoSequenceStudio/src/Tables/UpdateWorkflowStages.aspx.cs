/*
 * Edits the items of a workflow stage set through a WorkflowStageSetItemsEditor. The Update
 * handler is wired while child controls are created, and the stage set for the page's Id is loaded
 * on the first request. The editor's text direction and column captions are set on every request.
 * A valid Update click saves the editor and returns to the data view.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Studio.BasePages;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Studio.Tables
{
    public class UpdateWorkflowStages : TableUpdateBasePage
    {
        protected System.Web.UI.WebControls.Label TableName;
        protected HtmlGenericControl stageContainer;
        protected WorkflowStageSetItemsEditor WorkflowStagesEditorControl;

        protected WorkflowStageSetItemsEditor WorkflowStagesEditor
        {
            get
            {
                return WorkflowStagesEditorControl;
            }
        }

        public new TableUpdatePage Master
        {
            get
            {
                return (TableUpdatePage)base.Master;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The master's client-side update script is cleared, so the Update button runs no
            // client script before posting back.
            Master.UpdateClientClick = string.Empty;
            // The handler is wired here rather than in Load. CreateChildControls runs on postbacks
            // as well, so the handler is attached for the click.
            Master.UpdateButtonClick += new EventHandler<EventArgs>(OnUpdateButtonClick);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!Page.IsPostBack)
            {
                var manager = new WorkflowStageItemSetManager(Engine);
                // The stage set is loaded only on the first request; postbacks do not reload it
                // through the manager.
                WorkflowStagesEditor.WorkflowStageItemSet = manager.GetStageItemSet(Id);
            }

            // This is set on every request from the current user's info, because OnPreRender reads
            // it to choose the right-to-left container class.
            WorkflowStagesEditor.Ltr = ((AdministrationPage)Page).CurrentUser.CurrentUserInfo.Ltr;
        }

        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!WorkflowStagesEditor.Ltr)
            {
                stageContainer.Attributes.Add("class", "stage-container-rtl");
            }

            WorkflowStagesEditor.NameHeaderColumn = Resources.RsText.Name;
            WorkflowStagesEditor.DescriptionHeaderColumn = Resources.RsText.Description;
            WorkflowStagesEditor.PercentageHeaderColumn = Resources.RsText.Percentage;
            WorkflowStagesEditor.AddOptionButtonText = Resources.RsText.AddStage;
            WorkflowStagesEditor.SetNameLabelText = Resources.RsText.Name;
        }

        protected override void SetTitles()
        {
            TableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.UpdateTable, Resources.RsTableNames.WorkflowStages);
        }

        /// <summary>
		/// Performs the functionality for the Update button.
		/// </summary>
		protected void OnUpdateButtonClick(object sender, EventArgs e)
		{

			if (!Page.IsValid)
				return;

			try
			{
				WorkflowStagesEditor.Save();
				RedirectDataViewPage();
			}
            catch (Exception ex)
            {
                var uiService = GetService<IUIService>();
                uiService.ShowError(ex);
            }
        }
    }
}
