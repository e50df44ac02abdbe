/*
 * Base designer view for a Solution element that exposes the page's workflow engine and the
 * workflow definition service taken from that engine. Both are looked up again on every access.
 */
using SelleZo.Sequence;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Design.Json.Serialization;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Specifications;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Administration;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class SolutionDesignerView : WorkflowElementDesignerView<Solution>
    {
        protected IWorkflowDefinitionService WorkflowDefinitionService
        {
            get
            {
                return this.Engine.GetService<IWorkflowDefinitionService>();
            }
        }

        protected IWorkflowEngine Engine
        {
            get
            {
                return this.SequencePage.Engine;
            }
        }
    }
}
