/*
 * Hosts a wizard step that lets the user choose which instance of a design-time workflow to debug:
 * start a new one, take the most recent one, or connect to one by id. OnPreInit loads the workflow
 * from the workflowId query value. Page_Load wires the choice controls and emits client variables,
 * and btnContinue_Click dispatches to StartWorkflow, GetLastInstance or GetFlow. Each successful
 * path ends in AttachDebugger, which attaches the debugging service and emits a DebugInstance
 * client call.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Diagnostics.Exceptions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public partial class StepDebugger : DebuggerPage
    {
        private Guid workflowId;
        private Workflow workflow;

        /// <summary>
        /// Comes only from the query-string lookup in OnPreInit. This page never has a current
        /// workflow instance, so access rests solely on design-time view permission.
        /// </summary>
        protected override Workflow Workflow
        {
            get { return workflow; }
        }

        protected override WorkflowInstance WorkflowInstance
        {
            get { return null; }
        }

        protected override bool IsAccessAllowed()
        {
            return HasDesignTimeViewPermission();
        }

        protected override void OnInit(EventArgs e)
        {
            AddScriptReference();
            base.OnInit(e);
        }

        protected override void OnPreInit(EventArgs e)
        {
            // new Guid throws when workflowId is absent or not a GUID, so the page requires it.
            // Both fields are set before base.OnPreInit runs, so the base page already sees the
            // workflow.
            workflowId = new Guid(Request.QueryString["workflowId"]);
            workflow = DefinitionService.GetWorkflow(workflowId);
            base.OnPreInit(e);
        }

        // Methods
        #region Selected Engine
        protected void Page_Load(object sender, EventArgs e)
        {
            // These controls live inside the ProcessLabPage wizard template, so they are found by
            // id rather than through designer fields.
            Button btnContinue = ProcessLabPage.FindControl<Button>("btnContinue");
            TextBox txtWorkflowInstanceId = ProcessLabPage.FindControl<TextBox>("txtWorkflowInstanceId");
            RadioButton rdConnect = ProcessLabPage.FindControl<RadioButton>("rdConnect");
            RadioButton rdLastInstance = ProcessLabPage.FindControl<RadioButton>("rdLastInstance");
            RadioButton rdNew = ProcessLabPage.FindControl<RadioButton>("rdNew");

            // Swallows the Enter key in the id box so that pressing it does not submit the form.
            txtWorkflowInstanceId.Attributes["onkeydown"] = "{if (event.keyCode==13) return false;}";

            // With in-memory persistence, starting a new instance is disabled here and the
            // last-instance option is preselected.
            if (workflow.DataPersistence.DataPersistenceMode == WorkflowExecutionPersistenceMode.InMemory)
            {
                rdNew.Enabled = false;
                rdNew.Checked = false;
                rdLastInstance.Checked = true;
            }

            // Emits a global client variable such as var workflowId = "<guid>"; for the page's
            // script.
            var sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var workflowId = \"{0}\";\n", workflowId);
            sb.Append("//-->\n</script>\n");

            rdNew.Attributes["onclick"] = "CheckStatus()";
            rdConnect.Attributes["onclick"] = "CheckStatus()";
            rdLastInstance.Attributes["onclick"] = "CheckStatus()";

            this.RegisterControlOnClient(btnContinue);


            ClientScript.RegisterClientScriptBlock(typeof(Page), "workflowProp", sb.ToString(), false);
        }

        protected void btnContinue_Click(object sender, EventArgs e)
        {
            TextBox txtWorkflowInstanceId = ProcessLabPage.FindControl<TextBox>("txtWorkflowInstanceId");
            RadioButton rdNew = ProcessLabPage.FindControl<RadioButton>("rdNew");
            RadioButton rdLastInstance = ProcessLabPage.FindControl<RadioButton>("rdLastInstance");

            try
            {
                // Exactly one path runs, chosen by the checked radio button. Connecting by id is
                // the fallback when neither the new nor the last option is checked.
                if (rdNew.Checked)
                {
                    StartWorkflow();
                }
                else if (rdLastInstance.Checked)
                {
                    GetLastInstance();
                }
                else
                {
                    GetFlow(txtWorkflowInstanceId.Text);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Reached when GetFlow finds no instance, or when AttachDebugger finds no activity
                // instance on the last-instance or by-id path. StartWorkflow handles that case
                // itself.
                ShowError(AspGlobalResourceProvider.Instance.GetResourceString("ProcessingDataFailed"));
            }
        }

        private void AttachDebugger(WorkflowInstance workflowInstance)
        {
            var debuggerService = Global.Engine.GetService<IWorkflowDebuggingService>();
            // Attachment happens before the activity instance check, so the instance is already
            // attached even when the exception below is thrown.
            debuggerService.AttachDebugger(workflowInstance.Id);

            // Display working instance id
            TextBox txtWorkflowInstanceId = ProcessLabPage.FindControl<TextBox>("txtWorkflowInstanceId");
            txtWorkflowInstanceId.Text = workflowInstance.Id.ToString();

            // The last entry in the instance's activity instance list becomes the debug position.
            ActivityInstance instance = workflowInstance.ActivityInstances.LastOrDefault();
            if (instance == null)
            {
                throw new UnauthorizedAccessException();
            }

            // Example: workflow instance 42 whose last activity instance is 7 produces
            // DebugInstance(42,"<workflowId>",7,"<activityId>");.
            long taskInstance = instance == null ? 0L : instance.Id;
            string startString = string.Format("DebugInstance({0},\"{1}\",{2},\"{3}\");", workflowInstance.Id, workflowId, taskInstance, instance == null ? Guid.Empty : instance.ActivityId);
            ClientScript.RegisterClientScriptBlock(typeof(Page), "debugInstance", startString, true);
        }
        #endregion

        #region Methods for recognize the procces and initialize the engine
        /// <summary>
        /// If attaching fails because there is no activity instance, the user is told the workflow
        /// did start. WorkflowInstanceAlreadyAttachedException is shown and also written to the
        /// event log.
        /// </summary>
        private void StartWorkflow()
        {
            try
            {
                WorkflowInstance workflowInstance = ExecutionService.StartWorkflow(workflowId);

                try
                {
                    AttachDebugger(workflowInstance);
                }
                catch (UnauthorizedAccessException)
                {
                    ShowError("The workflow has been successfully started, but you don't have permission on the task instance");
                }
            }
            catch (WorkflowInstanceAlreadyAttachedException ex)
            {
                ShowError(ex.Message);
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
        }

        private void GetFlow(string strWorkflowInstanceId)
        {
            try
            {
                // A non-numeric or out-of-range id makes long.Parse throw, and the final catch
                // reports and logs that.
                long workflowInstanceId = long.Parse(strWorkflowInstanceId);
                var instance = ExecutionService.GetWorkflowInstance(workflowInstanceId);

                if (instance != null)
                {
                    AttachDebugger(instance);
                }
                else
                {
                    throw new UnauthorizedAccessException();
                }
            }
            catch (WorkflowInstanceAlreadyAttachedException ex)
            {
                ShowError(ex.Message);
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                // This catch comes before the general one, so missing-instance errors propagate to
                // btnContinue_Click instead of being logged here.
                throw ex;
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
        }

        private void GetLastInstance()
        {
            try
            {
                // The last-instance lookup runs before the persistence mode check. With in-memory
                // persistence its result is ignored and the client is told NotifyInstanceNotFound.
                var debuggerService = Engine.GetService<IWorkflowDebuggingService>();
                var instance = debuggerService.GetLastWorkflowInstance(workflowId);

                if (workflow.DataPersistence.DataPersistenceMode == WorkflowExecutionPersistenceMode.InMemory)
                {
                    ClientScript.RegisterStartupScript(typeof(Page), "notInstanceFound", "NotifyInstanceNotFound();", true);
                }
                else
                {
                    if (instance != null)
                    {
                        AttachDebugger(instance);
                    }
                    else
                    {
                        // With no previous instance, the client is asked to OpenNewInstance
                        // instead.
                        ClientScript.RegisterStartupScript(typeof(Page), "notInstanceFound", "OpenNewInstance();", true);
                    }
                }
            }
            catch (WorkflowInstanceAlreadyAttachedException ex)
            {
                ShowError(ex.Message);
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
        }
        #endregion

        private void AddScriptReference()
        {
            // Without a ScriptManager on the page nothing is registered. Otherwise this enables
            // partial rendering and script globalization and adds a proxy reference to the
            // debugger web service.
            ScriptManager sm = ScriptManager.GetCurrent(this.Page);
            if (sm != null)
            {
                sm.EnablePageMethods = false;
                sm.EnableScriptGlobalization = true;
                sm.EnableScriptLocalization = false;
                sm.EnablePartialRendering = true;
                var sr = new ServiceReference();
                sr.Path = "~/Modules/WFDebug/WorkflowDebuggerService.asmx";
                sm.Services.Add(sr);
            }
        }
    }
} 
