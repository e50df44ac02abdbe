/*
 * Declares a view that writes its edited values into a workflow element.
 */
namespace SelleZo.Sequence.Design.Web
{
    public interface IWorkflowElementDesignerView<T> where T: WorkflowElement
    {
        void SaveTo(T workflowElement);
    }
}
