/*
 * Declares a workflow element designer view that is driven by a WizardForm.
 */
namespace SelleZo.Sequence.Design.Web
{
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public interface IWorkflowElementWizardView<T> : IWorkflowElementDesignerView<T> where T: WorkflowElement
    {
        WizardForm Wizard { get; }
    }
}
