using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the top bar links (share, questions, comments, trace, print) of the open
	/// workflow instance.
	/// </summary>
	public class ExternalLinksViewModel : ViewModel<IExternalLinksUIView>
	{
		public ExternalLinksViewModel(IExternalLinksUIView view, WorkflowController rootController, IGlobalResourceProvider resourceProvider)
			: base(view)
		{
			RootController = rootController;
			ResourceProvider = resourceProvider;
		}

		public WorkflowController RootController { get; }

		public IGlobalResourceProvider ResourceProvider { get; }
	}
}
