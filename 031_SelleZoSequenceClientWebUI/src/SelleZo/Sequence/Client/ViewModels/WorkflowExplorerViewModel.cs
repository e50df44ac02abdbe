using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the explorer's root view: the application whose regions it holds, its title
	/// (the open workflow instance's) and the display mode.
	/// </summary>
	public class WorkflowExplorerViewModel : ViewModel<IWorkflowExplorerUIView>
	{
		public WorkflowExplorerViewModel(IWorkflowExplorerUIView view, IWorkflowExplorer application)
			: base(view)
		{
			Application = application;
			TitleSepartor = " - ";
		}

		public IWorkflowExplorer Application { get; }

		public string Title { get; set; }

		/// <summary>
		/// Put between a dialog window's title and the model's title.
		/// </summary>
		public string TitleSepartor { get; set; }

		public WorkflowExplorerDisplayMode DisplayMode
		{
			get { return Application.DisplayMode; }
		}
	}
}
