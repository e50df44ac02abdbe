/*
 * Hosts a read-only workflow diagram control inside a panel and sets runtime behavior and an
 * optional link style when child controls are created. The diagram's content is bound late, in its
 * own PreRender handler, from the view model's workflow instance. So the model set through
 * DataContext by pre-render is what gets drawn, and with no model the diagram is hidden.
 */
namespace SelleZo.Sequence.Client.Web.UI.Views
{
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Client.ViewModels;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Diagrams;
    using SelleZo.Sequence.Diagrams.Web;
    using SelleZo.Sequence.Diagrams.Web.UI;

    public class WorkflowDiagramView : System.Web.UI.WebControls.Panel, IWorkflowDiagramUIView
    {
        private WorkflowDiagramViewModel model;

        public object DataContext
        {
            get
            {
                return model;
            }
            set
            {
                model = (WorkflowDiagramViewModel)value;
            }
        }

        /// <summary>
        /// The link style comes from the "linkstyle" query string first, then from app settings.
        /// Only 1 (elbow) and 5 (orthogonal) change the style; any other or unparsable value
        /// keeps the control's default.
        /// </summary>
        protected override void CreateChildControls()
        {
            var diagram = new WorkflowDiagramControl();
            diagram.ReadOnly = true;
            diagram.UseRuntimeBehavior = true;


            var q = this.Page.Request.QueryString["linkstyle"];
            int linkStyle = 0;            
            // A query value that parses wins even if it is neither 1 nor 5. The app setting is
            // read only when the query value is missing or not an integer, so ?linkstyle=3 skips
            // the setting and keeps the default style.
            if (!Int32.TryParse(q, out linkStyle))
            {
                 // A failed parse here leaves linkStyle 0, which matches neither case below.
                 Int32.TryParse(ConfigurationManager.AppSettings["linkstyle"], out linkStyle);
            }
            if (linkStyle == 1)
            {
                diagram.LinkStyle = LinkStyle.ElbowConnector;
            }
            if (linkStyle == 5)
            {
                diagram.LinkStyle = LinkStyle.OrthConnector;
            }
            diagram.PreRender += new EventHandler(OnDiagramPreRender);

            Controls.Add(diagram);
        }

        /// <summary>
        /// Runs at the diagram's pre-render and sets the workflow, its diagram and a runtime
        /// decorator for the instance.
        /// </summary>
        private void OnDiagramPreRender(object sender, EventArgs e)
        {
            var diagram = (WorkflowDiagramControl)sender;

            if (model == null)
            {
                diagram.Visible = false;
                return;
            }

            var workflowInstance = model.WorkflowInstance;
            var workflow = workflowInstance.Workflow;
            diagram.Workflow = workflow;
            diagram.Diagram = workflow.Diagram;
            diagram.DiagramDecorators.Add(new RuntimeWorkflowDiagramDecorator(model.WorkflowInstance));
        }
    }
}
