/*
 * Acts as the hub page offering a solution's deployment tools, each opened in the same popup
 * window. OnPreRender attaches an open-window script to four link buttons on the first wizard
 * page, each URL carrying the URL-encoded solutionId. The restore link also passes importType
 * RestoreFrom. Render fills the page titles with the solution's name, but only on the first
 * non-postback request.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Deployment.Solutions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Web.Security;

    public class SolutionDeploymentManagement : DeploymentPage
    {
        protected WizardForm WizardForm;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            LinkButton lbtnCreateSolutionCopy = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnCreateCopy");
            LinkButton lbtnRestoreSolution = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnRestore");
            LinkButton lbtnSavedSolutions = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnManageSaved");
            LinkButton lbtnCreateSolutionPackage = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnCreatePackage");

            // Parsing here means a missing or malformed solutionId throws before any link is
            // built.
            Guid solutionId = new Guid(Request["solutionId"]);

            string urlParam = AntiXss.UrlEncode(Request["solutionId"]);

            lbtnCreateSolutionCopy.OnClientClick = GetClientClick("CreateSolutionCopy.aspx?solutionId=" + urlParam);
            // Concatenating the enum writes its member name, giving importType=RestoreFrom in the
            // URL.
            lbtnRestoreSolution.OnClientClick = GetClientClick("RestoreSolution.aspx?solutionId=" + urlParam + "&importType=" + SolutionImportType.RestoreFrom);
            lbtnSavedSolutions.OnClientClick = GetClientClick("SolutionVersionManagement.aspx?solutionId=" + urlParam);
            lbtnCreateSolutionPackage.OnClientClick = GetClientClick("CreateSolutionPackage.aspx?solutionId=" + urlParam);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Titles are formatted just before rendering, with the solution name substituted for
            // {0} in each page title.
            if (!IsPostBack && !IsAsync)
            {
                IWorkflowDefinitionService service = GetService<IWorkflowDefinitionService>();

                Guid solutionId = new Guid(Request["solutionId"]);
                Solution solution = service.GetSolution(solutionId);

                foreach (var page in WizardForm.WizardPages)
                {
                    page.Title = string.Format(page.Title, solution.Name);
                }
            }

            base.Render(writer);
        }

        /// <summary>
        /// Wraps a URL in an open-window script for an 810×600 centered, non-resizable window.
        /// CancelPostBack is set so clicking the link does not also submit the page, and every link
        /// uses the same window name.
        /// </summary>
        protected string GetClientClick(string url)
        {
            var options = new OpenWindowOptions(this);

            options.Url = url;
            options.Width = Unit.Pixel(810);
            options.Height = Unit.Pixel(600);
            options.Center = true;
            options.ShowToolBar = false;
            options.ShowLocation = false;
            options.ShowDirectories = false;
            options.ShowStatusBar = false;
            options.Scrollable = true;
            options.Resizable = false;
            options.CopyHistory = false;
            options.CancelPostBack = true;
            options.Name = "solutionversionmanagement";

            return UIExtensions.GetOpenWindowReference(ScriptManager.GetCurrent(this), options);
        }
    }
}
