using System;

namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// An attachment listed by the message details view; its link opens the attachment by the
	/// message instance and attachment instance ids.
	/// </summary>
	public class MessageAttachmentData
	{
		public Guid Id { get; set; }

		public long MessageInstanceId { get; set; }

		public string Name { get; set; }
	}
}
