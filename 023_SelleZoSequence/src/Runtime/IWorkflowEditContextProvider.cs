/*
 * Creates a WorkflowEditContext for a workflow element and the kind of change, given as a
 * WorkflowElementChangeAction.
 */
namespace SelleZo.Sequence.Runtime {
    #region using
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Security;
    #endregion

    internal interface IWorkflowEditContextProvider {
        WorkflowEditContext CreateEditContext(WorkflowElement workflowElement, WorkflowElementChangeAction action);
    }
}
