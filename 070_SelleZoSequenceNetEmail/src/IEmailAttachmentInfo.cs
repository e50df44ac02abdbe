using System;

namespace SelleZo.Sequence.Net.Email
{
    /// <summary>
    /// Represents information about an email attachment.
    /// </summary>
    public interface IEmailAttachmentInfo
    {
        /// <summary>
        /// Gets or sets the attachment ID.
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the attachment file name.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// Gets or sets the attachment content type.
        /// </summary>
        string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the attachment content length.
        /// </summary>
        int ContentLength { get; set; }

        /// <summary>
        /// Gets or set attachment content.
        /// </summary>
        byte[] Content { get; set; }
    }
}
