/*
 * Code-behind for the new-solution wizard dialog. OK builds a solution from the CreateNewSolution
 * control on the active wizard page, adds it through the design service and emits client script
 * that either opens the configuration wizard or closes the dialog. Cancel only emits script that
 * closes the dialog.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls.WizardPages;
using SelleZo.Sequence.Runtime;
using System;
using System.Web.UI;
using System.Text;
using System.Linq;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Instances;
using SelleZo.Sequence.Design.Web.UI.Dialogs;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public partial class CreateNewSolutionWizard : SequencePage
    {
        private WizardTemplatedPage WizardPage {
            get {
                // The cast requires the active page to be a WizardTemplatedPage; any other page
                // type throws InvalidCastException.
                return (WizardTemplatedPage)WizardForm.ActivePage;
            }
        }

        private CreateNewSolution SolutionDetails
        {
            get
            {
                return WizardPage.FindControl<CreateNewSolution>("CreateNewSolution");
            }
        }

        public IWorkflowDesignService WorkflowDesignService
        {
            get { return Engine.GetService<IWorkflowDesignService>(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Handlers are attached on every load so that postback button events, which are raised
            // after load, reach them.
            WizardForm.CancelButtonClick += OnCancelButtonClick;
            WizardForm.OkButtonClick += OnOkButtonClick;
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // When validation fails, nothing is created and no script is sent, so the dialog stays
            // open showing the validator messages.
            if (!Page.IsValid)
                return;

            var solution = SolutionDetails.CreateSolution();
            WorkflowDesignService.AddSolution(solution);

            var script = new StringBuilder();
            script.Append("onCreateSolutionCompleted(); ");

            // Example: a solution Id of 42 produces "onCreateSolutionCompleted();
            // openConfigurationWizard('42'); ".
            if (SolutionDetails.OpenConfigurationWizard)
                script.Append("openConfigurationWizard('" + solution.Id + "'); ");
            else
                script.Append("top.closeDialog(window); ");

            // Registration goes through ScriptManager so the script also runs after partial
            // postbacks from the UpdatePanel; the final argument adds the script tags.
            ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), "saveandcloseWindow", script.ToString(), true);
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Registered as a startup script so it runs after the page or partial update has
            // loaded.
            ScriptManager.RegisterStartupScript(Page, typeof(Page), "closeWindow", "top.closeDialog(window);", true);
        }
    }
}

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public partial class CreateNewSolutionWizard
    {
        /// <summary>
        /// Control updatePanel.
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </summary>
        protected global::System.Web.UI.UpdatePanel updatePanel;

        /// <summary>
        /// Control WizardForm.
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
    }
}
