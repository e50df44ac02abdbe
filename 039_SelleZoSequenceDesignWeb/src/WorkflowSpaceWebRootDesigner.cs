using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// System Workflow root designer.
    /// </summary>   
    public class WorkflowSpaceWebRootDesigner : WorkflowElementWebRootDesigner<WorkflowSpace>
    {      
    }
}
