/*
 * Provides the code-behind for a form that adds a workflow stage set edited in a
 * WorkflowStageSetItemsEditor. The add-button handler is wired while child controls are built, and
 * a valid click saves the editor's content and redirects to the data view. Before rendering, the
 * editor gets the current user's text direction and its localized header and button texts. The
 * stage container switches to a right-to-left class when needed.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables
{
   public class AddWorkflowStages : TableAddBasePage
   {
       #region Web Controls declarations
       protected Label TableName;
       protected HtmlGenericControl stageContainer;
       protected Design.Web.UI.WorkflowStageSetItemsEditor WorkflowStagesEditorControl;

       protected Design.Web.UI.WorkflowStageSetItemsEditor WorkflowStagesEditor 
       {
           get { return this.WorkflowStagesEditorControl; }
       }
       #endregion Web Controls declarations
      
      public TableAddPage Master { get { return (TableAddPage)Page.Master; } }

      protected override void CreateChildControls()
      {
         base.CreateChildControls();
         // Clears the master's client-side click script for the add button, so clicking it posts
         // back without running that script.
         Master.InsertClientClick = string.Empty;
         Master.AddButtonClick += this.OnAddButtonClick;
      }

      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);
      }

      protected override void OnPreRender(EventArgs e)
      {
          // The direction comes from the current user's settings and is assigned before
          // base.OnPreRender runs.
          WorkflowStagesEditor.Ltr = (this.Page as AdministrationPage).CurrentUser.CurrentUserInfo.Ltr;
         base.OnPreRender(e);
         //register RTL styling if necessary
          if (!WorkflowStagesEditor.Ltr)
         {
            // The class is added only for right-to-left users; left-to-right users leave the
            // container unchanged.
            stageContainer.Attributes.Add("class", "stage-container-rtl");
         }
          WorkflowStagesEditor.NameHeaderColumn = RsText.Name;
          WorkflowStagesEditor.DescriptionHeaderColumn = RsText.Description;
          WorkflowStagesEditor.PercentageHeaderColumn = RsText.Percentage;
          WorkflowStagesEditor.AddOptionButtonText = RsText.AddStage;
          WorkflowStagesEditor.SetNameLabelText = RsText.Name;
      }


      protected override void SetTitles()
      {
         TableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.WorkflowStages);
      }

      protected void OnAddButtonClick(object sender, EventArgs e)
      {
         if (!Page.IsValid) return;

         try
         {
             WorkflowStagesEditor.Save();
            RedirectDataViewPage();
         }
         catch (Exception ex)
         {
            // Save errors are shown through IUIService, and the page is not left.
            IUIService uiService = this.GetService<IUIService>();
            uiService.ShowError(ex);
         }
      }
   }
}
