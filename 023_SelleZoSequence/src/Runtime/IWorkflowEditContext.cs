/*
 * Declares the internal side of an edit context: the root element, notifications before and after
 * an element changes, and submitting with options and a timeout in seconds.
 */
namespace SelleZo.Sequence.Runtime {
    internal interface IWorkflowEditContext {
        WorkflowElement RootWorkflowElement { get; }
        void NotifyWorkflowElementChanging(WorkflowElementChangingEventArgs e);
        void NotifyWorkflowElementChanged(WorkflowElementChangedEventArgs e);
        void SubmitChanges(WorkflowEditContextSubmitOptions options, int secondsTimeout);
    }
}
