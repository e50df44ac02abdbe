namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Workflow root designer for web design scenarios.
    /// </summary>   
    public class WorkflowWebRootDesigner : WorkflowElementWebRootDesigner<SelleZo.Sequence.Workflow>
    {
    }
}
