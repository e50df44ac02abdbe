/*
 * Lets an administrator or developer type a workflow instance id into a wizard page and attach the
 * engine's debugging service to that instance. The id is read from the txtWorkflowInstanceId text
 * box each time an instance is needed, so the Workflow and WorkflowInstance properties repeat the
 * lookup through the execution service on every read. OnInit registers the debugger web service
 * with the page's ScriptManager. Page_Load stops the Enter key in the id box from acting. Clicking
 * Continue looks up the instance and, when it is found, attaches the debugger and emits client
 * script that opens debugging at the instance's last activity instance.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public class OpenDebugger : BasePages.DebuggerPage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ProcessLabPage;

        protected override Workflow Workflow
        {
            // Yields null when the lookup fails, because GetWorkflowInstance reports the error and
            // then returns null.
            get { return WorkflowInstance?.Workflow; }
        }

        protected override WorkflowInstance WorkflowInstance
        {
            // The instance is not cached, so each read parses the text box and queries the
            // execution service again.
            get { return GetWorkflowInstance(); }
        }

        protected override bool IsAccessAllowed()
        {
            return IsAdminOrDeveloper();
        }

        protected override void OnInit(EventArgs e)
        {
            AddScriptReference();
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var txtWorkflowInstanceId = ProcessLabPage.FindControl<TextBox>("txtWorkflowInstanceId");
            // Returning false when keyCode is 13 cancels the key's default action, so pressing
            // Enter in the id box does not post the form.
            txtWorkflowInstanceId.Attributes["onkeydown"] = "{if (event.keyCode==13) return false;}";
            var initWorkflowProperties = new StringBuilder();
            initWorkflowProperties.Append("<script type=\"text/javascript\">\n<!--\n\t");
            initWorkflowProperties.Append("//-->\n</script>\n");
            ClientScript.RegisterClientScriptBlock(typeof(Page), "workflowProp", initWorkflowProperties.ToString(),
                false);
        }

        private void AttachDebugger(Sequence.WorkflowInstance workflowInstance)
        {
            var txtWorkflowInstanceId = ProcessLabPage.FindControl<TextBox>("txtWorkflowInstanceId");

            var debuggingService = Global.Engine.GetService<IWorkflowDebuggingService>();
            debuggingService.AttachDebugger(workflowInstance.Id);

            // The last activity instance is where client-side debugging opens; an instance with no
            // activity instances gives null here and no debugging script is registered.
            var startActivity = workflowInstance.ActivityInstances.LastOrDefault();
            // The parsed id is written back to the box, so text such as " 42" becomes "42".
            txtWorkflowInstanceId.Text = workflowInstance.Id.ToString();
            if (startActivity == null)
            {
                return;
            }

            // For instance 42 of workflow W whose last activity instance is 7 of activity A, this
            // emits DebugInstance(42,"W",7,"A"); the final true makes ASP.NET wrap it in script
            // tags.
            this.ClientScript.RegisterClientScriptBlock(
                typeof(Page),
                "debugInstance",
                string.Format("DebugInstance({0},\"{1}\",{2},\"{3}\");", workflowInstance.Id, workflowInstance.WorkflowId,
                    startActivity.Id, startActivity.ActivityId),
                true);
        }

        protected void btnContinue_Click(object sender, EventArgs e)
        {
            try
            {
                // GetWorkflowInstance shows and logs its own errors and returns null, so a bad id
                // does nothing further here.
                var workflowInstance = GetWorkflowInstance();
                if (workflowInstance != null)
                {
                    AttachDebugger(workflowInstance);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Only an UnauthorizedAccessException is caught here; it is shown as the localized
                // ProcessingDataFailed message.
                var processingDataFailedMessage =
                    AspGlobalResourceProvider.Instance.GetResourceString(
                        "ProcessingDataFailed");
                ShowError(processingDataFailedMessage);
            }
        }

        private Sequence.WorkflowInstance GetWorkflowInstance()
        {
            try
            {
                var txtWorkflowInstanceId = ProcessLabPage.FindControl<TextBox>("txtWorkflowInstanceId");
                long workflowInstanceId;
                // The TryParse result is not checked: empty or non-numeric text leaves the id at
                // 0, and that 0 is still passed to the lookup.
                long.TryParse(txtWorkflowInstanceId.Text, out workflowInstanceId);
                var workflowInstance = ExecutionService.GetWorkflowInstance(workflowInstanceId);
                return workflowInstance;
            }
            catch (Exception ex)
            {
                // Any exception from the lookup is shown to the user as an invalid id and written
                // to the event log, and then null is returned.
                ShowError("The specified workflow instance id is invalid");
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return null;
        }

        private void AddScriptReference()
        {
            var manager = ScriptManager.GetCurrent(Page);
            // Without a ScriptManager on the page nothing is configured and no service proxy is
            // registered.
            if (manager != null)
            {
                manager.EnablePageMethods = false;
                manager.EnableScriptGlobalization = true;
                manager.EnableScriptLocalization = false;
                manager.EnablePartialRendering = true;
                var workflowService = new ServiceReference();
                // Makes WorkflowDebuggerService.asmx callable from client script through a
                // generated proxy.
                workflowService.Path = "~/Modules/WFDebug/WorkflowDebuggerService.asmx";
                manager.Services.Add(workflowService);
            }
        }
    }
}
