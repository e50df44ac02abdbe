/*
 * Serves an HTML documentation page for the single workflow whose id arrives in the WorkflowId
 * query parameter. The access check and the rendering each look that workflow up through the
 * workflow design service. Access is granted only when the workflow exists and the caller holds
 * the View design-time action on it. Rendering writes the base page output first and then appends
 * the generated documentation, which is given the default documentation stylesheet.
 */
using SelleZo.Sequence.Documentation;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Web.UI;

namespace SelleZo.Sequence.AppStudio
{
    public class GenerateDocumentation : SelleZo.Sequence.Design.Web.UI.SequencePage
    {
        private IWorkflowDesignService DesignService { get; }
        /// <summary>
        /// Re-parsed from the query string on every read; the result is then passed to GetWorkflow.
        /// </summary>
        private Guid WorkflowId
        {
            get
            {
                Guid id = Guid.Empty;
                GuidUtil.TryParse(Request.QueryString["WorkflowId"], out id);

                return id;
            }
        }

        public GenerateDocumentation()
            : base()
        {
            this.DesignService = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The base page output is written first, so the documentation HTML follows it in the
            // response.
            base.Render(writer);

            var workflow = this.GetWorkflow(this.WorkflowId);
            if (workflow != null)
            {
                var generator = new WorkflowDocumentationGenerator(workflow);
                var context = new WorkflowDocumentationContext(WorkflowRuntime.Engine, workflow);

                context.StyleLinks.Add(PathUtil.SharedResourcesVirtualPath + "Components/Documentation/Styles/Default.css");

                var html = generator.Generate(context);
                writer.Write(html);
            }
        }

        protected override bool IsAccessAllowed()
        {
            var workflow = this.GetWorkflow(this.WorkflowId);

            // A missing or unknown workflow denies access before any permission check runs.
            return (workflow != null) && DesignService.CheckDesignTimePermissions(workflow, new[] { Design.Security.AccessControl.WorkflowDesignTimeAuthorizedActions.View });
        }

        private Workflow GetWorkflow(Guid workflowId)
        {
            // An empty id skips the lookup, so a missing or unparsed id yields null.
            if (workflowId != Guid.Empty)
            {
                Workflow workflow;
                this.DesignService.TryGetWorkflow(workflowId, out workflow);

                return workflow;
            }

            return null;
        }
    }
}
