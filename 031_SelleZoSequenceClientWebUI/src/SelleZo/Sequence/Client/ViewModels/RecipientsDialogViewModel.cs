using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// What the recipient dialogs share: their window title, buttons, and the submit command
	/// with its outcome (a failed submit sets IsSubmitFaulted and the text to show).
	/// </summary>
	public abstract class RecipientsDialogViewModel<TView> : ViewModel<TView> where TView : IUIView
	{
		protected RecipientsDialogViewModel(TView view)
			: base(view)
		{
		}

		public string WindowTitleText { get; set; }

		public string SubmitButtonText { get; set; }

		public string SubmitButtonTooltip { get; set; }

		public string CancelButtonText { get; set; }

		public string CancelButtonTooltip { get; set; }

		public IDelegateCommand Submit { get; set; }

		public bool IsSubmitFaulted { get; set; }

		public string SubmitError { get; set; }
	}
}
