namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Workflow designer is the main workflow design surface and metadata editing halps.
    /// </summary>
    public sealed class WorkflowWebDesigner : WorkflowElementWebDesigner<SelleZo.Sequence.Workflow>
    {
    }
}
