/*
 * Holds a binary resource: a Guid id, a BlobResourceType, a content type, a stored length and the
 * bytes. The first constructor creates a fresh id and the second keeps a given one. Id and
 * BlobType stay fixed after construction, while the other properties can change, and ContentLength
 * is never checked against Content.
 */
using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    public class BlobResource
    {
        public BlobResource(BlobResourceType blobType, string contentType, int contentLength, byte[] content)
        {
            Id = Guid.NewGuid(); BlobType = blobType; ContentType = contentType; ContentLength = contentLength; Content = content;
        }
        public BlobResource(Guid id, BlobResourceType blobType, string contentType, int contentLength, byte[] content)
        {
            Id = id; BlobType = blobType; ContentType = contentType; ContentLength = contentLength; Content = content;
        }
        public Guid Id { get; private set; }
        public BlobResourceType BlobType { get; private set; }
        public string ContentType { get; set; }
        public int ContentLength { get; set; }
        public byte[] Content { get; set; }
    }
}
