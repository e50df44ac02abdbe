using System;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// An attachment or linked resource of a received message, or the raw message itself, with its
    /// content in memory (the listeners build it, the listener activity
    /// stores it).
    /// </summary>
    [Serializable]
    public sealed class Attachment
    {
        public Attachment(string fileName, string contentId, string contentLocation, string mediaType, int size, byte[] fileBytes, AttachmentType attachmentType)
        {
            this.FileName = fileName;
            this.ContentId = contentId;
            this.ContentLocation = contentLocation;
            this.ContentType = mediaType;
            this.ContentLength = size;
            this.Content = fileBytes;
            this.AttachmentType = attachmentType;
        }

        /// <summary>
        /// The whole message as a file (its raw content).
        /// </summary>
        public Attachment(string fileName, string mediaType, int size, byte[] fileBytes)
            : this(fileName, null, null, mediaType, size, fileBytes, AttachmentType.Attachment)
        {
        }

        public string FileName { get; private set; }

        public string ContentId { get; private set; }

        public string ContentLocation { get; private set; }

        public string ContentType { get; private set; }

        public int ContentLength { get; private set; }

        public byte[] Content { get; private set; }

        public AttachmentType AttachmentType { get; private set; }
    }
}
