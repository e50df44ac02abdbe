/*
 * Declares a strongly typed designer host for one workflow element of type T, giving its designer,
 * type descriptor, validator and the element itself through the service-provider interfaces.
 */
namespace SelleZo.Sequence.Design.Web
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Runtime;
    using System.ComponentModel;

    public interface IWorkflowElementDesignerHost<T> : IServiceProviderEx, System.IServiceProvider where T: WorkflowElement
    {
        WorkflowElementDesigner<T> GetDesigner();
        
        ICustomTypeDescriptor TypeDescriptor { get; }
        SelleZo.Sequence.ComponentModel.Validator Validator { get; }
        T WorkflowElement { get; }
    }
}
