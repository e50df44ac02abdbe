/*
 * Declares a service that supplies the workflow element of type T.
 */
namespace SelleZo.Sequence.Design.Web
{
    public interface IWorkflowElementResolutionService<T> where T: WorkflowElement
    {
        // Methods
        T GetWorkflowElement();
    }
}
