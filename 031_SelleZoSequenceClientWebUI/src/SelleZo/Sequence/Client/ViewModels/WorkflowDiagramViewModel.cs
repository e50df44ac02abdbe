using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the diagram view: the workflow instance whose progress it draws.
	/// </summary>
	public class WorkflowDiagramViewModel : ViewModel<IWorkflowDiagramUIView>
	{
		public WorkflowDiagramViewModel(IWorkflowDiagramUIView view, WorkflowInstance workflowInstance)
			: base(view)
		{
			WorkflowInstance = workflowInstance;
		}

		public WorkflowInstance WorkflowInstance { get; }
	}
}
