using System.Collections.Generic;
using System.Net.Mail;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Adds the inline images the HTML body hands out to a message's attachments.
	/// </summary>
	internal static class AttachmentCollectionExtensions
	{
		internal static void AddRange(this AttachmentCollection attachmentCollection, IEnumerable<Attachment> attachments)
		{
			foreach (var attachment in attachments)
			{
				attachmentCollection.Add(attachment);
			}
		}
	}
}
