/*
 * Serves as the hub page for one workflow's deployment actions. On each render, five links are
 * wired to open a shared popup window on the new-version, copy, restore, saved-versions or
 * create-package page. The workflowId query value is URL-encoded into each popup URL. On the first
 * non-async request, the wizard page titles are formatted with the workflow's name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Management.Client;
using SelleZo.Sequence.Notifications;
using SelleZo.Sequence.Definitions;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Specialized.Exceptions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WorkflowCache;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Validation;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class DeploymentManagement : BaseWorkflowDeploymentPage
    {
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);


            LinkButton lbtnCreateNewVersion = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnCreateNewVersion");
            LinkButton lbtnCreateCopy = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnCreateCopy");
            LinkButton lbtnRestore = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnRestore");
            LinkButton lbtnManageSaved = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnManageSaved");
            LinkButton lbtnCreatePackage = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnCreatePackage");

            // new Guid throws when the workflowId query value is missing or malformed, so the page
            // fails before any link is wired.
            Guid workflowId = new Guid(Request["workflowId"]);

            // The raw query value is URL-encoded once and reused in all five popup URLs.
            string encodedWorkflowId = AntiXss.UrlEncode(Request["workflowId"]);

            lbtnCreateNewVersion.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/CreateNewVersion.aspx?workflowId={0}", encodedWorkflowId));
            lbtnCreateCopy.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/CreateCopy.aspx?workflowId={0}", encodedWorkflowId));
            // The restore link also passes ImportType.RestoreFrom as the importType query value.
            lbtnRestore.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/RestoreWorkflow.aspx?workflowId={0}&importType={1}", encodedWorkflowId, ImportType.RestoreFrom));
            lbtnManageSaved.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/VersionManagement.aspx?workflowId={0}", encodedWorkflowId));
            lbtnCreatePackage.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/CreateWorkflowPackage.aspx?workflowId={0}", encodedWorkflowId));
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Titles are formatted only on the initial request. Example: a title "Manage {0}" for
            // workflow "Invoice" becomes "Manage Invoice".
            if (!(IsPostBack || IsAsync))
            {
                Workflow workflow = GetWorkflow();

                foreach (WebControls.WizardPage p in WizardForm.WizardPages)
                {
                    p.Title = string.Format(p.Title, workflow.Name);
                }
            }

            base.Render(writer);
        }


        /// <summary>
        /// Builds the popup options: a centered, scrollable and resizable 810 by 600 pixel window
        /// with no browser chrome. Every link uses the window name "versionmanagement" and cancels
        /// its postback, so a click only opens the popup.
        /// </summary>
        protected string GetClientClick(string url)
        {
            OpenWindowOptions queryOptions = new OpenWindowOptions(this);
            queryOptions.Url = url;
            queryOptions.Width = Unit.Pixel(810);
            queryOptions.Height = Unit.Pixel(600);
            queryOptions.Center = true;
            queryOptions.ShowToolBar = false;
            queryOptions.ShowLocation = false;
            queryOptions.ShowDirectories = false;
            queryOptions.ShowStatusBar = false;
            queryOptions.Scrollable = true;
            queryOptions.Resizable = true;
            queryOptions.CopyHistory = false;
			queryOptions.CancelPostBack = true;
            queryOptions.Name = "versionmanagement";

            return ScriptManager.GetCurrent(Page).GetOpenWindowReference(queryOptions);
        }
    }
}
