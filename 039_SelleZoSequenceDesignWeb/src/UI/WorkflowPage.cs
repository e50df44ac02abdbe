/*
 * Designer page for a whole workflow. Workflow reads the designer host's element, and the element
 * itself is loaded by WorkflowId through the engine's workflow design service.
 */
using SelleZo.Sequence.ComponentModel.Subscription;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Runtime.Subscription;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowPage : WorkflowPageBase<Workflow>
    {
        /// <summary>
        /// Read through the host on each access; this page keeps no copy of its own.
        /// </summary>
        public override Workflow Workflow
        {
            get { return Host.WorkflowElement; }
        }

        protected override Workflow GetWorkflowElement(IWorkflowDesignService service)
        {
            return Engine.GetServiceWithCheck<IWorkflowDesignService>().GetWorkflow(WorkflowId);
        }

        protected override void OnPreRender(EventArgs e)
        {
            var workflow = Workflow;
            base.OnPreRender(e);
        }
    }
}
