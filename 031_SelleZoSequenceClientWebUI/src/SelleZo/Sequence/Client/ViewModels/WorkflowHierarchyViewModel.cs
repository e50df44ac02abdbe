using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the workflow tree: its root node, the value of the selected node, and the
	/// context menu command chosen on it (SelectedCommand), with the commands that open the
	/// node's content or run the chosen command.
	/// </summary>
	public class WorkflowHierarchyViewModel : ViewModel<IWorkflowTreeUIView>
	{
		public WorkflowHierarchyViewModel(IWorkflowTreeUIView view)
			: base(view)
		{
		}

		public HierarchyItem RootNode { get; set; }

		public string SelectedValue { get; set; }

		public string SelectedCommand { get; set; }

		public string ExpandImageToolTip { get; set; }

		public string CollapseImageToolTip { get; set; }

		public IDelegateCommand NavigateToContentCommand { get; set; }

		public IDelegateCommand ExecuteContextMenuCommand { get; set; }
	}
}
