using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model shown when a delegate opens a message of the user they stand in for: why it
	/// cannot be opened directly, and the offer to start acting for that user.
	/// </summary>
	public class DelegationStartConfirmationViewModel : ViewModel<IDelegationStartConfirmationUIView>
	{
		public DelegationStartConfirmationViewModel(IDelegationStartConfirmationUIView view)
			: base(view)
		{
		}

		/// <summary>
		/// The request to repeat once the delegation has started.
		/// </summary>
		public WorkflowRequest Request { get; set; }

		public int OriginalRecipientUserId { get; set; }

		public string OriginalRecipientDisplayName { get; set; }

		public MessageType MessageType { get; set; }

		public string CancelReason { get; set; }

		public string DelegationStartConfirmationText { get; set; }

		public string StartDelegationButtonText { get; set; }

		public IDelegateCommand StartDelegation { get; set; }
	}
}
