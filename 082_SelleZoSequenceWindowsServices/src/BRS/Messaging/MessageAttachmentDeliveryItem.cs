/*
 * Carries one message attachment's id, file name, content type, length and raw bytes.
 */
using System;
using System.Net.Mail;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public sealed class MessageAttachmentDeliveryItem
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public int ContentLength { get; set; }
        public byte[] Content { get; set; }
    }
}
