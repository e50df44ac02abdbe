using System.Collections.Generic;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the message details view: the message's subject, sender, recipients, date,
	/// body and attachments, with the captions shown beside them.
	/// </summary>
	public class MessageDetailsViewModel : ViewModel<IMessageDetailsUIView>
	{
		public MessageDetailsViewModel(IMessageDetailsUIView view)
			: base(view)
		{
		}

		public string WindowTitle { get; set; }

		public string SubjectTitle { get; set; }

		public string Subject { get; set; }

		public string FromTitle { get; set; }

		public string From { get; set; }

		public string ToTitle { get; set; }

		public string To { get; set; }

		public string DateTitle { get; set; }

		public string Date { get; set; }

		public string AttachmentsTitle { get; set; }

		public IList<MessageAttachmentData> Attachments { get; set; }

		public string Body { get; set; }

		public MessageFormat BodyFormat { get; set; }
	}
}
