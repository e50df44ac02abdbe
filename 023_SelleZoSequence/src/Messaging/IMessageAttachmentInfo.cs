/*
 * Attachment data: file name, content type, byte length and the raw content bytes.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public interface IMessageAttachmentInfo
	{
		string FileName { get; set; }

		string ContentType { get; set; }

		int ContentLength { get; set; }

		byte[] Content { get; set; }
	}
}
