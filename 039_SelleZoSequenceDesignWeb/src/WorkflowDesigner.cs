using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Provides support for editing workflows on design environments.
    /// </summary>
    public class WorkflowDesigner : WorkflowElementDesigner<Workflow>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="WorkflowDesigner"/>.
        /// </summary>
        public WorkflowDesigner()
        {
        }
    }
}
