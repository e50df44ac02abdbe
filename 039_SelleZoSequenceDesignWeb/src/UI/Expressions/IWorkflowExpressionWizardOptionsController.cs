/*
 * Declares a callback that receives workflow expression wizard options once they are created.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    public interface IWorkflowExpressionWizardOptionsController
    {
        void OnCreated(WorkflowExpressionWizardOptions options);
    }
}
