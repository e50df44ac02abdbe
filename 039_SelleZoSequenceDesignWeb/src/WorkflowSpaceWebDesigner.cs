using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// System space owner designer.
    /// </summary>
    public class WorkflowSpaceWebDesigner : WorkflowElementWebDesigner<WorkflowSpace>
    {       
    }
}
