/*
 * Dialog model for reassigning a message. It holds the activity and message instances, one
 * recipient collection for those to remove and one for those to add, and the labels, button text,
 * image and validation messages of the dialog.
 */
using System.Collections.ObjectModel;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the dialog that takes a message from some recipients and gives it to others.
	/// </summary>
	public class ReassignMessageRecipientsViewModel : RecipientsDialogViewModel<IReassignMessageRecipientsUIView>
	{
		public ReassignMessageRecipientsViewModel(IReassignMessageRecipientsUIView view)
			: base(view)
		{
			// Both collections start empty so the view can fill them at once; each has its own
			// required-error message.
			RemovedRecipients = new ObservableCollection<Recipient>();
			AddedRecipients = new ObservableCollection<Recipient>();
		}

		public ActivityInstance ActivityInstance { get; set; }

		public MessageInstance MessageInstance { get; set; }

		public ObservableCollection<Recipient> RemovedRecipients { get; set; }

		public ObservableCollection<Recipient> AddedRecipients { get; set; }

		public string ChooseRecipientImageUrl { get; set; }

		public string ChooseRecipientsButtonText { get; set; }

		public string RemovedRecpientsTextBoxLabel { get; set; }

		public string AddedRecpientsTextBoxLabel { get; set; }

		public string RequiredRemoveErrorMessage { get; set; }

		public string RequiredAddErrorMessage { get; set; }
	}
}
