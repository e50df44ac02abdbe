using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Provides support for editing worklow elements on a webbased design environment.
    /// </summary>
    public abstract class WorkflowElementWebDesigner<T> : WebDesigner<T>
        where T : WorkflowElement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="WorkflowElementWebDesigner{T}"/>.
        /// </summary>
        protected WorkflowElementWebDesigner() { }

        
    }
}
