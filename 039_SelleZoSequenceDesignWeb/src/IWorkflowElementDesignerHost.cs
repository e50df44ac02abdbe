/*
 * Declares the untyped designer host for a workflow element, giving its web designer, a workflow
 * edit context on request, and its type descriptor, validator and element through service-provider
 * interfaces.
 */
namespace SelleZo.Sequence.Design.Web
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Runtime;
    using System.ComponentModel;

    public interface IWorkflowElementDesignerHost : IServiceProviderEx, System.IServiceProvider
    {
        IWebWorkflowElementDesigner GetDesigner();
        WorkflowEditContext RequestEditContext();
        
        ICustomTypeDescriptor TypeDescriptor { get; }
        SelleZo.Sequence.ComponentModel.Validator Validator { get; }
        SelleZo.Sequence.WorkflowElement WorkflowElement { get; }
    }
}
