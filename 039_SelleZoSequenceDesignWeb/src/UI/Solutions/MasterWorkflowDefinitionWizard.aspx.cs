/*
 * Dialog page that saves the master workflow definition entered on the wizard's active page into
 * the current solution, then closes the dialog and refreshes the page that opened it. Saving takes
 * place inside an edit context that submits only the definition. If saving fails, the error is
 * shown and the dialog stays open.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public partial class MasterWorkflowDefinitionWizard : SolutionPageBase<Solution>
    {
        private WizardTemplatedPage WizardPage
        {
            get { return ((WizardTemplatedPage)WizardForm.ActivePage); }
        }

        private MasterWorkflowDefinition MasterWorkflowDefinitionControl
        {
            // The lookup searches only the active wizard page, so the control must be on the page
            // that is showing when OK is clicked.
            get { return (WizardPage.FindControl<MasterWorkflowDefinition>("MasterWorkflowDefinition")); }
        }

        public IWorkflowDesignService WorkflowDesignService
        {
            get { return (Engine.GetService<IWorkflowDesignService>()); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Event subscriptions are not kept between requests, so the handlers are attached on
            // every load, postbacks included.
            WizardForm.CancelButtonClick += OnCancelButtonClick;
            WizardForm.OkButtonClick += OnOkButtonClick;
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // An invalid page returns without saving, so the validators can show their messages.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                using (var context = WorkflowDesignService.RequestEditContext(Solution))
                {
                    var solution = (Solution)context.RootWorkflowElement;

                    MasterWorkflowDefinitionControl.SaveTo(solution);

                    // Changes are submitted before the using block disposes the context; an
                    // exception before this line skips the submit.
                    context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
                }
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex.Message);
                // Returning here keeps the close script from being registered.
                return;
            }

            var script = "refreshOpenerPage(); top.closeDialog(window);";
            // Cancel uses the same "closeWindow" key, so only one close script is registered per
            // request.
            Page.ClientScript.RegisterStartupScript(typeof(global::System.Web.UI.Page), "closeWindow", script, true);
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            var script = "top.closeDialog(window);";
            Page.ClientScript.RegisterStartupScript(typeof(global::System.Web.UI.Page), "closeWindow", script, true);
        }
    }
}
