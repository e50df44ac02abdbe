using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the tool bar: the commands it shows, and Command, which runs the command whose
	/// id the view put into CommandId.
	/// </summary>
	public class ToolBarViewModel : ViewModel<IToolBarUIView>
	{
		public ToolBarViewModel(IToolBarUIView view)
			: base(view)
		{
		}

		public ToolBar ToolBar { get; set; }

		public string CommandId { get; set; }

		public IDelegateCommand Command { get; set; }
	}
}
