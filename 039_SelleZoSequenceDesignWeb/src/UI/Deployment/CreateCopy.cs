/*
 * Wizard page that copies a workflow into a brand-new workflow space of its own. On submit, the
 * duplicator clones the workflow and returns an old-to-new id map, then a new space named after
 * the copy is created with the source space's authorization mode and saved. The space id pair is
 * added to the map, and the inherited helpers then copy permissions and external object rows. The
 * second wizard page shows either a confirmation with a link to open the copy or the error
 * message. Access requires the base checks plus an admin or developer user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Diagnostics;

using SelleZo.Sequence;
using SelleZo.Sequence.Design.Properties;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Data;
using SelleZo.Security;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Security;
using SelleZo.Web.UI;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class CreateCopy : BaseWorkflowDuplicationPage
    {
        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage workflowDuplicationWizard;
        protected WizardTemplatedPage actionMessageWizard;

        /// <summary>
        /// Gets the permission violation message.
        /// </summary>
        /// <returns></returns>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to create a copy of a workflow.";
        }

        /// <summary>
        /// Registers the javascript variables.
        /// </summary>
        protected override void RegisterJavascriptVariables()
        {
            // The base emits workflowId and workflowSpaceId only on the first request, while the
            // two button registrations below run on every prerender.
            base.RegisterJavascriptVariables();

            WizardButton buttonDuplicate = this.WizardForm.WizardPages[0].FindControl<WizardButton>("btnDuplicate");
            WizardButton buttonCancel = this.WizardForm.WizardPages[0].FindControl<WizardButton>("btnCancel");

            ScriptManager sm = ScriptManager.GetCurrent(Page);
            sm.RegisterControlOnClient(buttonDuplicate);
            sm.RegisterControlOnClient(buttonCancel);

        }

        /// <summary>
        /// Handles the OnClick event of the btnDuplicate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnDuplicate_OnClick(object sender, EventArgs e)
        {
            // Nothing happens unless every validator on the page, such as the unique name check,
            // has passed.
            if (Page.IsValid)
            {
                ActionStatus actionMessage = (ActionStatus)this.WizardForm.WizardPages[1].FindControl("actionStatus");
                TextBox textBoxName = this.WizardForm.WizardPages[0].FindControl<TextBox>("txtNewWorkflowName");

                try
                {
                    IWorkflowDesignService service = this.GetService<IWorkflowDesignService>();
                    Workflow sourceWorkflow = this.GetWorkflow();

                    // Create the new workflow
                    Dictionary<Guid, Guid> idsMap;
                    WorkflowElementDuplicator duplicator = new WorkflowElementDuplicator(sourceWorkflow);
                    // Passes true for the argument that CreateNewVersion fills from its data
                    // sources checkbox; idsMap comes back as the source-to-copy map that the
                    // permission helpers read.
                    SelleZo.Sequence.Workflow newWorkflow = (SelleZo.Sequence.Workflow)duplicator.Duplicate(textBoxName.Text, true, out idsMap);

                    // Create new WorkflowSpace to store the new wf
                    SelleZo.Sequence.WorkflowSpace newWorkflowSpace = new WorkflowSpace();
                    // Naming the space after the copy is why OnNameServerValidate rejects names
                    // already used by any space.
                    newWorkflowSpace.Name = newWorkflow.Name;
                    newWorkflowSpace.Workflows.Add(newWorkflow);

                    // The copied mode means the new space uses the same permission model that
                    // DuplicateWorkflowPermissions copies from, since it branches on the source
                    // mode.
                    newWorkflowSpace.Authorization.AuthorizationMode = sourceWorkflow.Space.Authorization.AuthorizationMode;

                    // Add the new Wf Space
                    service.AddWorkflowSpace(newWorkflowSpace);

                    // Add wf space ids to the Ids copied
                    idsMap.Add(sourceWorkflow.Space.Id, newWorkflowSpace.Id);

                    // Duplicated WF, Activities and WF space permissions
                    DuplicateWorkflowPermissions(sourceWorkflow, idsMap);

                    // Duplicate External Objects table
                    DuplicateExternalObjectsTable(sourceWorkflow.Id, newWorkflow.Id);

                    // Success Message.
                    actionMessage.ElementName = newWorkflow.Name;
                    // Reached only if every step above succeeded; the space is saved before
                    // permissions and external objects are copied, and nothing here removes it if
                    // a later step throws.
                    SuccessScreen(newWorkflow.Id);
                }
                //transform LicenseExceptions in error screens
                catch (System.ComponentModel.LicenseException ex)
                {
                    // The license message is used as a format string with "duplicated" as its
                    // first argument; this path calls DisplayFailure directly, so the page title
                    // and open button keep their current state.
                    actionMessage.DisplayFailure(string.Format(ex.Message, "duplicated"));
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) ex = ex.InnerException;
                    // Fail Message.
                    ErrorScreen(ex.Message);
                    // Logs the innermost exception, the same one whose message the user sees.
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                }
            }
        }

        protected virtual void OnNameServerValidate(object source, ServerValidateEventArgs args)
        {
            // Rejects a name equal, ignoring case, to any existing space name: "Orders" fails when
            // a space "ORDERS" exists.
            args.IsValid = !WorkflowDefinitionService.WorkflowSpaces.Any(ws => string.Equals(ws.Name, args.Value, StringComparison.InvariantCultureIgnoreCase));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Each page title is a format string whose {0} becomes the source workflow name; this
            // runs only on the first non-async request.
            if (!IsPostBack && !IsAsync)
            {
                Workflow workflow = GetWorkflow();
                foreach (WizardPage page in this.WizardForm.WizardPages)
                {
                    page.Title = string.Format(page.Title, workflow.Name);
                }
            }
        }

        /// <summary>
        /// Displays the success.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        private void SuccessScreen(Guid workflowId)
        {
            ActionStatus actionMessage = (ActionStatus)this.WizardForm.WizardPages[1].FindControl("actionStatus");
            this.WizardForm.WizardPages[1].Title = "Workflow Copy - Confirmation";
            Button buttonOpenWorkflow = (Button)this.WizardForm.WizardPages[1].FindControl("btnOpenWorkflow");
            // The window name is 'DiagramWindow' plus the id plus the host with hyphens, dots and
            // colons stripped, so opening the same workflow from the same host reuses one window;
            // return false stops a postback.
            buttonOpenWorkflow.OnClientClick = string.Format("window.open('{0}Web/UI/AppStudio/Default.aspx?workflowId={1}', ('DiagramWindow' + '{1}' + window.location.host).replace(/-|\\.|\\:/g, '')); return false;", this.ResolveUrl("~"), workflowId);
            actionMessage.DisplaySuccess();
            // Hidden when the id is Guid.Empty.
            buttonOpenWorkflow.Visible = workflowId != System.Guid.Empty;
        }

        /// <summary>
        /// Displays the error.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void ErrorScreen(string msg)
        {
            ActionStatus actionMessage = (ActionStatus)this.WizardForm.WizardPages[1].FindControl("actionStatus");
            this.WizardForm.WizardPages[1].Title = "Workflow Copy - Error";
            actionMessage.DisplayFailure(msg);
            // The error path hides the open button because there is no copy to open.
            this.WizardForm.WizardPages[1].FindControl<Button>("btnOpenWorkflow").Visible = false;
        }

        protected override bool IsAccessAllowed()
        {
            // Both the base page's checks and the admin-or-developer check must pass.
            return base.IsAccessAllowed() && IsAdminOrDeveloper();
        }
    }
}
