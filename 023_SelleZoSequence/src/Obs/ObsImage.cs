/*
 * Holds one stored picture as a value: the constructors shown set every property, and the private
 * setters keep outside code from changing them afterwards. A resized copy is therefore a new
 * ObsImage, not an edit of this one.
 */
using System;

namespace SelleZo.Sequence.Obs
{
    /// <summary>
    /// An image stored for the organization (a user's picture): its bytes and content type.
    /// </summary>
    [Serializable]
    public sealed partial class ObsImage
    {
        /// <summary>
        /// Used for an image that has not been stored yet. The id is Guid.Empty, and UpdatedAt is
        /// the current UTC time taken when the object is built.
        /// </summary>
        public ObsImage(string name, string contentType, int contentLength, byte[] content)
            : this(Guid.Empty, name, contentType, contentLength, content, DateTime.UtcNow)
        {
        }

        public ObsImage(Guid id, string name, string contentType, int contentLength, byte[] content, DateTime updatedAt)
        {
            this.Id = id;
            this.Name = name;
            this.ContentType = contentType;
            this.ContentLength = contentLength;
            this.Content = content;
            this.UpdatedAt = updatedAt;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string ContentType { get; private set; }

        /// <summary>
        /// Kept exactly as given and never compared with Content's length. Resize in the
        /// organization service sets both from the same byte array.
        /// </summary>
        public int ContentLength { get; private set; }

        public byte[] Content { get; private set; }

        public DateTime UpdatedAt { get; private set; }
    }
}
