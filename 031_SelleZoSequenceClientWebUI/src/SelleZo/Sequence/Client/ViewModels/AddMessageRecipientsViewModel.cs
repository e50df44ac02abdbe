/*
 * Dialog model for adding recipients to a message activity. It carries the activity instance, the
 * recipients chosen in the view, and the texts and image the dialog shows.
 */
using System.Collections.ObjectModel;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the dialog that adds recipients to a sent message.
	/// </summary>
	public class AddMessageRecipientsViewModel : RecipientsDialogViewModel<IAddMessageRecipientsUIView>
	{
		public AddMessageRecipientsViewModel(IAddMessageRecipientsUIView view)
			: base(view)
		{
			// Starts empty rather than null so the view can add chosen recipients straight away.
			Recipients = new ObservableCollection<Recipient>();
		}

		public ActivityInstance ActivityInstance { get; set; }

		public ObservableCollection<Recipient> Recipients { get; set; }

		public string TitleImage { get; set; }

		public string ChooseRecipientsToolTip { get; set; }

		public string RecipientTextBoxLabel { get; set; }

		public string RequiredErrorMessage { get; set; }
	}
}
