/*
 * Holds what the recall dialog shows and collects: the message instance, the recipients picked for
 * recall and the dialog's texts, beside the window title, buttons and submit outcome that all
 * recipient dialogs share.
 */
using System.Collections.ObjectModel;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the dialog that recalls a message from some of its recipients.
	/// </summary>
	public class RecallMessageRecipientsViewModel : RecipientsDialogViewModel<IRecallMessageRecipientsUIView>
	{
		public RecallMessageRecipientsViewModel(IRecallMessageRecipientsUIView view)
			: base(view)
		{
			// Starts empty rather than null, so recipients can be added right away; the public
			// setter can still replace it, null included.
			RecalledRecipients = new ObservableCollection<Recipient>();
		}

		public long MessageInstanceId { get; set; }

		public ObservableCollection<Recipient> RecalledRecipients { get; set; }

		public string ChooseRecipientImageUrl { get; set; }

		public string ChooseRecipientsButtonText { get; set; }

		public string RecipientTextBoxLabel { get; set; }

		public string RequiredErrorMessage { get; set; }
	}
}
