/*
 * Displays a workflow diagram for debugging through a WorkflowExplorer with the Debug
 * configuration and tells client script what is selected. OnLoad navigates the explorer and
 * subscribes to controller changes; each change queues a ReloadProperties call for the selected
 * activity or workflow. OnPreRender resolves the active workflow instance, stores it so that
 * Workflow and WorkflowInstance return it, switches on the base access rule and runs the
 * permission check. It also emits instance variables for client script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using System.Text;
using System.Globalization;
using SelleZo.Sequence.Client;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public partial class WFDiagramDebug : DebuggerPage, IWorkflowExplorerPage
    {
        private WorkflowExplorer explorer;
        /// <summary>
        /// Stays false until OnPreRender has stored the active instance. While it is false,
        /// IsAccessAllowed returns true.
        /// </summary>
        private bool isWorkflowReady = false;

        private string documentType = "<!doctype html>";
        private string ieUserAgentCompatibility = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge;\">";
        private readonly IList<string> styleSheets = new List<string> { PathUtil.ThemePath + "WorkflowExplorer/default.css" };
        /// <summary>
        /// Set only in OnPreRender, so Workflow and WorkflowInstance return null before then.
        /// </summary>
        private WorkflowInstance workflowInstance;

        protected override Workflow Workflow
        {
            get { return WorkflowInstance?.Workflow; }
        }

        #region IWorkflowExplorerPage Members

        string IWorkflowExplorerPage.DocumentType
        {
            set { documentType = value; }
            get { return documentType; }
        }

        string IWorkflowExplorerPage.IEUserAgentCompatibility
        {
            set { ieUserAgentCompatibility = value; }
            get { return ieUserAgentCompatibility; }
        }

        ICollection<string> IWorkflowExplorerPage.StyleSheets
        {
            get { return styleSheets; }
        }

        #endregion

        protected override WorkflowInstance WorkflowInstance
        {
            get { return this.workflowInstance; }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            explorer = new WorkflowExplorer();
            explorer.ConfigName = "Debug";
            this.Form.Controls.Add(explorer);
        }

        protected override void OnLoad(EventArgs e)
        {
            this.EnsureChildControls();

            base.OnLoad(e);

            // A postback carrying loaddiagram as its event argument also navigates; other
            // postbacks do not.
            if (!Page.IsPostBack || (Request.Form["__EVENTARGUMENT"] == "loaddiagram"))
            {
                IWorkflowRequest request = new HttpWorkflowRequest(this.Context);
                explorer.Navigate(request);
            }

            // The handler is attached after any navigation in this method, so it only sees
            // controller changes raised later in the request.
            explorer.Application.ActiveControllerChanged += Application_ActiveControllerChanged;
        }

        private void Application_ActiveControllerChanged(object sender, EventArgs e)
        {
            Controller controller = explorer.Application.ActiveController;

            ActivityController activityController = controller as ActivityController;
            WorkflowInstance wfInstance = null;
            ActivityInstance activityInstance = null;
            Workflow wf = null;
            Activity act = null;
            Guid activityTypeId = Guid.Empty;
            Guid activityId = Guid.Empty;

            // Activity controllers supply the instance, workflow and activity, and workflow
            // controllers supply only the workflow. Message controllers supply them through the
            // message's activity instance, when the message has one.
            if (activityController != null)
            {
                activityInstance = activityController.ActivityInstance;
                wfInstance = activityInstance.WorkflowInstance;
                wf = wfInstance.Workflow;
                act = activityInstance.Activity;
            }
            else
            {
                WorkflowController workflowController = controller as WorkflowController;

                if (workflowController != null)
                {
                    wfInstance = workflowController.WorkflowInstance;
                    wf = wfInstance.Workflow;
                }
                else
                {
                    MessageController MessageController = controller as MessageController;
                    if (MessageController != null)
                    {
                        if (MessageController.MessageInstance.ActivityInstanceId.HasValue)
                        {
                            // Any failure while resolving the message's activity instance is
                            // ignored, which leaves every value at its default.
                            try
                            {
                                activityInstance = MessageController.MessageInstance.ActivityInstance;
                                if (activityInstance != null)
                                {
                                    wfInstance = activityInstance.WorkflowInstance;
                                    wf = wfInstance.Workflow;
                                    act = activityInstance.Activity;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            // Example: for a workflow controller act is null, so activityTypeId stays Guid.Empty,
            // activityId takes the workflow id and the instance argument is 0.
            if (act != null)
            {
                activityTypeId = WfUtil.GetActivityTypeId(act);
                activityId = act.Id;
            }
            else if (wf != null)
            {
                activityId = wf.Id;
            }

            // The D format writes hyphenated GUIDs inside the quotes.
            string script = string.Format("ReloadProperties(\"{0:D}\", \"{1:D}\", {2});" + "\n", activityTypeId, activityId, activityInstance != null ? activityInstance.Id : 0);

            // Startup scripts with the same type and key are registered only once per page. If the
            // controller changes more than once in a request, only the first call is emitted.
            ClientScript.RegisterStartupScript(typeof(Page), "reloadProperties", script, true);
        }

        /// <summary>
        /// After OnPreRender the base rule applies, with workflowInstance already assigned.
        /// </summary>
        protected override bool IsAccessAllowed()
        {
            if (!isWorkflowReady)
            {
                return true;
            }

            return base.IsAccessAllowed();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var sm = ScriptManager.GetCurrent(this.Page);
            if (sm != null)
            {
                // Registers a proxy for the debugger web service when the page has a
                // ScriptManager; without one nothing is added.
                sm.Services.Add(new ServiceReference("~/Modules/WFDebug/WorkflowDebuggerService.asmx"));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            Page.Title = explorer.Title;

            // reload=1 selects Reload mode and any other non-empty value selects Normal. Without
            // the parameter, the explorer's mode is left as it is.
            if (!String.IsNullOrEmpty(Request.Params["reload"]))
            {
                explorer.DisplayMode = (Request.Params["reload"] == "1") ? WorkflowExplorerDisplayMode.Reload : WorkflowExplorerDisplayMode.Normal;
            }


            // Uses the same controller-type resolution as the change handler, but only the
            // workflow instance is needed here. A failure through a message controller leaves it
            // null.
            WorkflowInstance activeWorkflowInstance = null;
            Controller controller = explorer.Application.ActiveController;

            ActivityController activityController = controller as ActivityController;
            if (activityController != null)
            {
                activeWorkflowInstance = activityController.ActivityInstance.WorkflowInstance;
            }
            else
            {
                WorkflowController workflowController = controller as WorkflowController;
                if (workflowController != null)
                {
                    activeWorkflowInstance = workflowController.WorkflowInstance;
                }
                else
                {
                    MessageController MessageController = controller as MessageController;
                    if (MessageController != null)
                    {
                        if (MessageController.MessageInstance.ActivityInstanceId.HasValue)
                        {
                            try
                            {
                                activeWorkflowInstance = MessageController.MessageInstance.ActivityInstance.WorkflowInstance;
                            }
                            catch
                            { }
                        }
                    }
                }
            }

            // Assigned before the flag and the permission check, so that Workflow and
            // WorkflowInstance are available when permissions are evaluated.
            this.workflowInstance = activeWorkflowInstance;
            isWorkflowReady = true;

            // to make sure workflow got assigned
            base.EnsurePermissions();

            var sb = new StringBuilder();

            // The root controller's instance and the active one can differ. The root id is emitted
            // only when present, while the active variables always get values: 0 and empty strings
            // when there is no active instance.
            if (explorer.Application.RootController.WorkflowInstance != null)
            {
                // Invariant culture keeps the id a plain JavaScript number whatever the server
                // locale.
                sb.Append("var workflowInstanceId=" + explorer.Application.RootController.WorkflowInstance.Id.ToString(CultureInfo.InvariantCulture) + ";");
            }

            if (activeWorkflowInstance != null)
            {
                sb.Append("var activeWorkflowInstanceId=" + activeWorkflowInstance.Id.ToString(CultureInfo.InvariantCulture) + ";");
                sb.Append("var activeWorkflowId=\"" + activeWorkflowInstance.Workflow.Id.ToString() + "\";");
                // The name goes through JsUtil.EncloseJsValueString instead of being concatenated
                // into the script as is.
                sb.Append("var activeWorkflowName=" + JsUtil.EncloseJsValueString(activeWorkflowInstance.Workflow.Name) + ";");
            }
            else
            {
                sb.Append("var activeWorkflowInstanceId=0;");
                sb.Append("var activeWorkflowId=\"\";");
                sb.Append("var activeWorkflowName=\"\";");
            }

            ClientScript.RegisterClientScriptBlock(typeof(Page), "registerInstance", sb.ToString(), true);

            base.OnPreRender(e);
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);

            if (explorer.DisplayMode == WorkflowExplorerDisplayMode.Reload)
            {
                // Reload mode replaces the configured document type with the XHTML 1.0
                // Transitional doctype; other modes use documentType.
                DocumentTypeLiteral.Text = "<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
            }
            else
            {
                DocumentTypeLiteral.Text = this.documentType;
            }

            IECompatModeLiteral.Text = this.ieUserAgentCompatibility;

            foreach (string href in styleSheets)
            {
                var l = new HtmlLink();
                l.Attributes.Add("href", UrlUtility.GetFingerprint(href));
                l.Attributes.Add("type", "text/css");
                l.Attributes.Add("rel", "stylesheet");
                Page.Header.Controls.Add(l);
            }
        }
    }
} 
