using System;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// A file attached to a form field or message, with the instance it belongs to.
	/// </summary>
	[Serializable]
	public sealed class AttachmentInfo
	{
		public Guid AttachmentId { get; set; }
		public string FileName { get; set; }
		public string ContentType { get; set; }
		public int ContentLength { get; set; }
		public byte[] Content { get; set; }
		public AttachmentAccessMode AccessMode { get; set; }
		public long? ActivityInstanceId { get; set; }
		public long? MessageInstanceId { get; set; }
	}
}
