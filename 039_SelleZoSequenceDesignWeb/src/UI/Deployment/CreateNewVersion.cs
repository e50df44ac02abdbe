/*
 * Wizard page that adds a duplicated workflow as a new version inside the source workflow's own
 * space. On submit, the duplicator clones the workflow under the entered name, and the copy is
 * marked inactive, added to the space through an edit context, optionally made the active version,
 * and submitted. The space id is then mapped to itself, because the version stays in the same
 * space, and the inherited helpers copy permissions and external object rows to the new version.
 * Version names must be unique within the space only, and on first load a time-stamped default
 * name is proposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Properties;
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
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class CreateNewVersion : BaseWorkflowDuplicationPage
    {
        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage workflowDuplicationWizard;
        protected WizardTemplatedPage actionMessageWizard;

        /// <summary>
        /// Replaces the base page's action list with View, Edit and ManageVersions.
        /// </summary>
        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                return new AuthorizedActionQualifiedName[] {
                    WorkflowDesignTimeAuthorizedActions.View,
                    WorkflowDesignTimeAuthorizedActions.Edit,
                    WorkflowDesignTimeAuthorizedActions.ManageVersions };
            }
        }

        /// <summary>
        /// Gets the permission violation message.
        /// </summary>
        /// <returns></returns>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to create a new workflow version.";
        }

        /// <summary>
        /// Registers the javascript variables.
        /// </summary>
        protected override void RegisterJavascriptVariables()
        {
            // The base emits the script variables on the first request, while the button
            // registrations below run on every prerender.
            base.RegisterJavascriptVariables();

            WizardButton buttonCreate = this.WizardForm.WizardPages[0].FindControl<WizardButton>("btnCreate");
            WizardButton buttonCancel = this.WizardForm.WizardPages[0].FindControl<WizardButton>("btnCancel");

            ScriptManager sm = ScriptManager.GetCurrent(Page);
            sm.RegisterControlOnClient(buttonCreate);
            sm.RegisterControlOnClient(buttonCancel);
        }

        /// <summary>
        /// Handles the Click event of the btnCreate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnCreate_Click(object sender, EventArgs e)
        {
            // Nothing happens unless every validator, including the per-space name check, has
            // passed.
            if (Page.IsValid)
            {
                ActionStatus actionMessage = (ActionStatus)this.WizardForm.WizardPages[1].FindControl("actionStatus");
                TextBox textBoxName = this.WizardForm.WizardPages[0].FindControl<TextBox>("txtNewWorkflowName");
                // Its state becomes the duplicator's second argument, which CreateCopy always sets
                // to true.
                CheckBox chkCreateNewDataSources = this.WizardForm.WizardPages[0].FindControl<CheckBox>("chkCreateNewDataSources");
                // Read inside the edit context to decide whether the new version becomes the
                // active one.
                CheckBox chkMakeActive = this.WizardForm.WizardPages[0].FindControl<CheckBox>("chkMakeActive");

                try
                {
                    IWorkflowDesignService service = this.GetService<IWorkflowDesignService>();
                    Workflow sourceWorkflow = this.GetWorkflow();

                    // Create the new workflow
                    Dictionary<Guid, Guid> idsMap;
                    WorkflowElementDuplicator duplicator = new WorkflowElementDuplicator(sourceWorkflow);
                    // idsMap comes back as the source-to-copy map that the permission helpers
                    // read; the space pair is added to it only after the submit.
                    SelleZo.Sequence.Workflow newWorkflow = (SelleZo.Sequence.Workflow)duplicator.Duplicate(textBoxName.Text, chkCreateNewDataSources.Checked, out idsMap);
                    // New versions start inactive, and only the chkMakeActive branch below
                    // activates one.
                    newWorkflow.IsActive = false;

                    // Add the version
                    using (var editContext = service.RequestEditContext(sourceWorkflow.Space))
                    {
                        // Edits go to the space object handed out by the edit context, not to
                        // sourceWorkflow.Space directly.
                        var space = (WorkflowSpace)editContext.RootWorkflowElement;
                        
                        // add new version
                        space.Workflows.Add(newWorkflow);

                        // activate new version
                        if (chkMakeActive.Checked)
                        {
                            // Runs after the add, with the copy already in the space's workflow
                            // list.
                            space.SetAsActiveWorkflow(newWorkflow.Id);
                        }

                        // save changes
                        editContext.SubmitChanges(
                            WorkflowEditContextSubmitOptions.All |
                                WorkflowEditContextSubmitOptions.GenerateSources,
                            6000);
                    }

                    // Add wf space ids to the Ids copied
                    idsMap.Add(sourceWorkflow.Space.Id, sourceWorkflow.Space.Id);

                    // Duplicated WF, Activities and Wf space permissions
                    DuplicateWorkflowPermissions(sourceWorkflow, idsMap);

                    // Duplicate External Objects table
                    DuplicateExternalObjectsTable(sourceWorkflow.Id, newWorkflow.Id);

                    // Success Message.
                    actionMessage.ElementName = newWorkflow.Name;
                    // Permissions and external objects are copied only after SubmitChanges
                    // returns; if the submit throws, the catch blocks run and neither is copied.
                    SuccessScreen(newWorkflow.Id);
                }
                //transform LicenseExceptions in error screens
                catch (System.ComponentModel.LicenseException ex)
                {
                    // The license message is used as a format string with "duplicated" as its
                    // first argument; the title and open button are left as they are.
                    actionMessage.DisplayFailure(string.Format(ex.Message, "duplicated"));
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) ex = ex.InnerException;
                    // Fail Message.
                    ErrorScreen(ex.Message);
                    // Logs the innermost exception, the same one whose message ErrorScreen shows.
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                }
            }
        }

        protected virtual void OnNameServerValidate(object source, ServerValidateEventArgs args)
        {
            IWorkflowDefinitionService service = this.GetService<IWorkflowDefinitionService>();
            var checkBox = this.WizardForm.WizardPages[0].FindControl<CheckBox>("chkCreateNewDataSources");
            // workflowId is read from the query string, and new Guid throws if it is missing or
            // malformed.
            var workflowId = new Guid(this.Request["workflowId"]);
            var workflow = service.GetWorkflow(workflowId);
            // Names are compared, ignoring case, only with versions in this workflow's space, so a
            // name used in another space is accepted.
            args.IsValid = !workflow.Space.Workflows.Any(wf => string.Equals(wf.Name, args.Value, StringComparison.InvariantCultureIgnoreCase));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // Titles and the default name are set only on the first non-async request.
            if (!IsPostBack && !IsAsync)
            {
                IWorkflowDefinitionService service = this.GetService<IWorkflowDefinitionService>();
                Guid workflowId = new Guid(this.Request["workflowId"]);
                Workflow workflow = service.GetWorkflow(workflowId);
                TextBox txtNewWorkflowName = this.WizardForm.WizardPages[0].FindControl<TextBox>("txtNewWorkflowName");

                // Set the wizard name page title
                foreach (WizardPage page in this.WizardForm.WizardPages)
                {
                    // Each page title's {0} placeholder becomes the source workflow name.
                    page.Title = string.Format(page.Title, workflow.Name);
                }

                // The default is filled in only when the box is empty. It is the workflow name, an
                // underscore and the engine time written as day, month, four-digit year, hour,
                // minute and second with no separators, always 14 digits.
                if (string.IsNullOrEmpty(txtNewWorkflowName.Text))
                {
                    // Set the default name of new version
                    txtNewWorkflowName.Text = string.Format("{0}_{1:ddMMyyyyHHmmss}", workflow.Name, Engine.GetEngineTime());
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
            this.WizardForm.WizardPages[1].Title = "Workflow Version - Confirmation";
            Button buttonOpenWorkflow = (Button)this.WizardForm.WizardPages[1].FindControl("btnOpenWorkflow");
            // The window name is 'DiagramWindow' plus the id plus the host with hyphens, dots and
            // colons removed, so the same workflow reuses one window; return false suppresses the
            // postback.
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
            this.WizardForm.WizardPages[1].Title = "Workflow Version - Error";
            actionMessage.DisplayFailure(msg);
            // The error path hides the open button because no new version exists to open.
            this.WizardForm.WizardPages[1].FindControl<Button>("btnOpenWorkflow").Visible = false;
        }
    }
}
