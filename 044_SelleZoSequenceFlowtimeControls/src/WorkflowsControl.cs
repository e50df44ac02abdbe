namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// The workflows widget of the runtime portal's Workflows page: the grid of the workflows the
    /// user can see, with their categories filter and links to their instances.
    /// </summary>
    public class WorkflowsControl : ProcessesGridControl
    {
    }
}
