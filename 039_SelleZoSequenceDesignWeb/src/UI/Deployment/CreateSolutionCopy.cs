/*
 * Runs a two-page wizard that duplicates a solution under a new name. The source solution comes
 * from the solutionId request value. btnDuplicate_OnClick copies it with
 * WorkflowElementDuplicator, adds the copy through the design service and shows the outcome on
 * page 1, while OnNameServerValidate rejects names already used by a solution. OnPreRender fills
 * page titles with the source solution's name and then registers client script.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class CreateSolutionCopy : DeploymentPage
    {
        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage solutionDuplicationWizard;
        protected WizardTemplatedPage actionMessageWizard;

        private void RegisterJavascriptVariables()
        {
            if (!IsPostBack)
            {
                // Parsing into a Guid means the emitted value is the Guid's own string form, not
                // the raw request text; a malformed solutionId throws here.
                var id = new Guid(Request["solutionId"]);

                var sb = new StringBuilder();
                sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
                sb.AppendFormat("var solutionId = \"{0}\";\n", id);
                sb.Append("//-->\n</script>\n");

                ScriptManager.RegisterClientScriptBlock(
                    this,
                    typeof(System.Web.UI.Page),
                    "RegisterJavascriptVariables",
                    sb.ToString(),
                    false);

            }

            WizardButton btnContinue = WizardForm.WizardPages[0].FindControl<WizardButton>("btnDuplicate");
            WizardButton btnCancel = WizardForm.WizardPages[0].FindControl<WizardButton>("btnCancel");

            ScriptManager.GetCurrent(Page).RegisterControlOnClient(btnContinue);
            ScriptManager.GetCurrent(Page).RegisterControlOnClient(btnCancel);
        }

        protected void btnDuplicate_OnClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                var status = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");
                var txtName = WizardForm.WizardPages[0].FindControl<TextBox>("txtNewSolutionName");

                try
                {
                    var definitionService = GetService<IWorkflowDefinitionService>();
                    var designService = GetService<IWorkflowDesignService>();

                    var id = new Guid(Request["solutionId"]);

                    var solution = definitionService.GetSolution(id);

                    // Receives the duplicator's Guid-to-Guid map through the out parameter;
                    // nothing reads it afterwards.
                    System.Collections.Generic.Dictionary<Guid, Guid> _ = null;
                    var duplicator = new WorkflowElementDuplicator(solution);
                    // The result is cast to Solution, so an InvalidCastException follows if
                    // Duplicate returns any other element type for this source.
                    var newSolution = (Solution)duplicator.Duplicate(txtName.Text, true, out _);
                    
                    designService.AddSolution(newSolution);

                    status.ElementName = newSolution.Name;
                    
                    SuccessScreen();
                }
                catch (Exception now) {
                    // Any failure, including a bad solutionId or a failing AddSolution, is
                    // unwrapped to its innermost exception, shown on page 1 and written to the
                    // event log with that exception.
                    while (now.InnerException != null)
                    {
                        now = now.InnerException;
                    }

                    ErrorScreen(now.Message);
                    DiagnosticUtility.EventLog.LogError(now.Message, now);
                }                                
            }
        }

        protected virtual void OnNameServerValidate(object source, ServerValidateEventArgs args)
        {            
            var definitionService = GetService<IWorkflowDefinitionService>();
            // Names compare case-insensitively under the invariant culture, so "Sales" is rejected
            // when a solution named "sales" exists; with no solutions every name passes.
            args.IsValid = !definitionService.Solutions.Any(s => string.Equals(s.Name, args.Value, StringComparison.InvariantCultureIgnoreCase));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Titles hold a {0} placeholder filled with the source solution's name, only on the
            // first full request.
            if (!IsPostBack && !IsAsync)
            {
                var definitionService = GetService<IWorkflowDefinitionService>();

                var id = new Guid(Request["solutionId"]);

                var solution = definitionService.GetSolution(id);

                foreach (WizardPage page in WizardForm.WizardPages)
                {
                    page.Title = string.Format(page.Title, solution.Name);
                }
            }

            // Runs after base.OnPreRender on every request, so the duplicate and cancel buttons
            // are registered on the client even on postbacks.
            RegisterJavascriptVariables();
        }

        private void SuccessScreen()
        {
            var actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");

            WizardForm.WizardPages[1].Title = "Solution Copy - Confirmation";
            actionStatus.DisplaySuccess();
            // Success hides btnBack; ErrorScreen shows it so the user can return to page 0 and
            // retry.
            WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = false;
        }

        private void ErrorScreen(string msg)
        {
            var actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");

            WizardForm.WizardPages[1].Title = "Solution Copy - Error";
            actionStatus.DisplayFailure(msg);
            WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = true;
        }

        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to create a copy of a solution.";
        }
    }
}
