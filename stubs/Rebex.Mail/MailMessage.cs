// Stand-in for the Rebex mail library's MailMessage (Rebex.Mail) that part 015 reads: a message
// loaded from its raw RFC 5322 / MIME text, with its addresses, headers, text and HTML bodies,
// attachments and linked resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rebex.Mime;
using Rebex.Mime.Headers;

namespace Rebex.Mail
{
    public enum MailPriority
    {
        Normal,
        Low,
        High
    }

    /// <summary>A date of a message, as sent with its zone.</summary>
    public sealed class MailDateTime
    {
        readonly DateTimeOffset value;

        internal MailDateTime(DateTimeOffset value)
        {
            this.value = value;
        }

        public DateTime LocalTime { get { return value.LocalDateTime; } }

        public DateTime UniversalTime { get { return value.UtcDateTime; } }

        public override string ToString() { return value.ToString("r"); }
    }

    public sealed class MailMessage
    {
        readonly AttachmentCollection attachments = new AttachmentCollection();
        readonly LinkedResourceCollection resources = new LinkedResourceCollection();
        MimeHeaderCollection headers = new MimeHeaderCollection();

        /// <summary>
        /// A new message here has its addresses, ids, subject and bodies all null until Load runs,
        /// and none of them has a public setter. Rebex's MailMessage lets a caller set such
        /// properties as From, To, Subject and BodyText to compose a message.
        /// </summary>
        public MailMessage()
        {
        }

        public MessageId MessageId { get; private set; }

        public string EnvelopeId { get; set; }

        public MailAddressCollection To { get; private set; }

        public MailAddressCollection ReplyTo { get; private set; }

        public MailAddressCollection Bcc { get; private set; }

        public MailAddressCollection CC { get; private set; }

        public MailAddressCollection From { get; private set; }

        public MailAddress Sender { get; private set; }

        public MimeHeaderCollection Headers { get { return headers; } }

        public MailPriority Priority { get; private set; }

        public MessageIdCollection InReplyTo { get; private set; }

        public MailDateTime Date { get; private set; }

        /// <summary>The date of the newest Received header, or null when the message has none.</summary>
        public MailDateTime ReceivedDate { get; private set; }

        public string Subject { get; private set; }

        public string BodyText { get; private set; }

        public string BodyHtml { get; private set; }

        public AttachmentCollection Attachments { get { return attachments; } }

        public LinkedResourceCollection Resources { get { return resources; } }

        /// <summary>Loads the message from its raw text.</summary>
        public void Load(byte[] raw)
        {
            string text = Latin1.GetString(raw);
            string headerText, body;
            Split(text, out headerText, out body);
            headers = MimeHeaderCollection.Parse(headerText);

            MessageId = MessageId.Parse(headers.Get("Message-ID")) ?? new MessageId(string.Empty);
            To = MailAddressCollection.Parse(headers.Get("To"));
            CC = MailAddressCollection.Parse(headers.Get("Cc"));
            Bcc = MailAddressCollection.Parse(headers.Get("Bcc"));
            From = MailAddressCollection.Parse(headers.Get("From"));
            ReplyTo = MailAddressCollection.Parse(headers.Get("Reply-To"));
            MailAddressCollection sender = MailAddressCollection.Parse(headers.Get("Sender"));
            Sender = sender.Count > 0 ? sender[0] : null;
            InReplyTo = MessageIdCollection.Parse(headers.Get("In-Reply-To"));
            Subject = EncodedWords.Decode(headers.Get("Subject"));
            DateTimeOffset? date = EncodedWords.ParseDate(headers.Get("Date"));
            Date = new MailDateTime(date ?? DateTimeOffset.Now);
            string received = headers.Get("Received");
            int semicolon = received == null ? -1 : received.LastIndexOf(';');
            DateTimeOffset? receivedDate = semicolon < 0 ? null : EncodedWords.ParseDate(received.Substring(semicolon + 1));
            ReceivedDate = receivedDate.HasValue ? new MailDateTime(receivedDate.Value) : null;
            Priority = GetPriority(headers.Get("X-Priority"), headers.Get("Importance"));

            ReadPart(headers, body, false);
        }

        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        static void Split(string text, out string headerText, out string body)
        {
            int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            int skip = 4;
            int lf = text.IndexOf("\n\n", StringComparison.Ordinal);
            if (end < 0 || (lf >= 0 && lf < end))
            {
                end = lf;
                skip = 2;
            }
            if (end < 0)
            {
                headerText = text;
                body = string.Empty;
                return;
            }
            headerText = text.Substring(0, end);
            body = text.Substring(end + skip);
        }

        static MailPriority GetPriority(string xPriority, string importance)
        {
            if (!string.IsNullOrEmpty(xPriority))
            {
                char level = xPriority.Trim()[0];
                if (level == '1' || level == '2') return MailPriority.High;
                if (level == '4' || level == '5') return MailPriority.Low;
            }
            if (string.Equals(importance, "high", StringComparison.OrdinalIgnoreCase)) return MailPriority.High;
            if (string.Equals(importance, "low", StringComparison.OrdinalIgnoreCase)) return MailPriority.Low;
            return MailPriority.Normal;
        }

        /// <summary>Reads one MIME entity: multiparts are walked, text parts become the bodies, the rest attachments or linked resources.</summary>
        void ReadPart(MimeHeaderCollection partHeaders, string body, bool related)
        {
            var contentType = new ContentType(partHeaders.Get("Content-Type"));
            if (contentType.MediaType.StartsWith("multipart/", StringComparison.Ordinal) && contentType["boundary"] != null)
            {
                bool isRelated = contentType.MediaType == "multipart/related";
                foreach (string part in SplitParts(body, contentType["boundary"]))
                {
                    string partHeaderText, partBody;
                    Split(part, out partHeaderText, out partBody);
                    ReadPart(MimeHeaderCollection.Parse(partHeaderText), partBody, isRelated);
                }
                return;
            }

            byte[] content = Decode(partHeaders.Get("Content-Transfer-Encoding"), body);
            string disposition = partHeaders.Get("Content-Disposition") ?? string.Empty;
            var dispositionType = new ContentType(disposition);
            string fileName = dispositionType["filename"] ?? contentType["name"];
            bool isAttachment = disposition.StartsWith("attachment", StringComparison.OrdinalIgnoreCase) || fileName != null;

            if (!isAttachment && contentType.MediaType == "text/plain" && BodyText == null)
            {
                BodyText = EncodedWords.GetEncoding(contentType["charset"]).GetString(content);
            }
            else if (!isAttachment && contentType.MediaType == "text/html" && BodyHtml == null)
            {
                BodyHtml = EncodedWords.GetEncoding(contentType["charset"]).GetString(content);
            }
            else
            {
                MessageId contentId = MessageId.Parse(partHeaders.Get("Content-ID"));
                string location = partHeaders.Get("Content-Location");
                if (related && contentId != null && !disposition.StartsWith("attachment", StringComparison.OrdinalIgnoreCase))
                    resources.Add(new LinkedResource(content, fileName, contentType, contentId, location));
                else
                    attachments.Add(new Attachment(content, fileName, contentType, contentId, location));
            }
        }

        static IEnumerable<string> SplitParts(string body, string boundary)
        {
            string delimiter = "--" + boundary;
            string[] pieces = body.Split(new[] { delimiter }, StringSplitOptions.None);
            // The first piece is the preamble; the piece after the closing "--" is the epilogue.
            for (int i = 1; i < pieces.Length; i++)
            {
                string piece = pieces[i];
                if (piece.StartsWith("--", StringComparison.Ordinal))
                    yield break;
                if (piece.StartsWith("\r\n", StringComparison.Ordinal)) piece = piece.Substring(2);
                else if (piece.StartsWith("\n", StringComparison.Ordinal)) piece = piece.Substring(1);
                if (piece.EndsWith("\r\n", StringComparison.Ordinal)) piece = piece.Substring(0, piece.Length - 2);
                else if (piece.EndsWith("\n", StringComparison.Ordinal)) piece = piece.Substring(0, piece.Length - 1);
                yield return piece;
            }
        }

        static byte[] Decode(string transferEncoding, string body)
        {
            switch ((transferEncoding ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "base64":
                    return Convert.FromBase64String(body.Replace("\r", string.Empty).Replace("\n", string.Empty).Trim());
                case "quoted-printable":
                    return EncodedWords.QuotedPrintable(body);
                default:
                    return Latin1.GetBytes(body);
            }
        }
    }

    public class Attachment
    {
        readonly byte[] content;

        internal Attachment(byte[] content, string fileName, ContentType contentType, MessageId contentId, string contentLocation)
        {
            this.content = content;
            FileName = fileName;
            DisplayName = fileName;
            ContentType = contentType;
            ContentId = contentId;
            ContentLocation = contentLocation;
        }

        public string FileName { get; private set; }

        public string DisplayName { get; private set; }

        public ContentType ContentType { get; private set; }

        public MessageId ContentId { get; private set; }

        public string ContentLocation { get; private set; }

        public Stream GetContentStream()
        {
            return new MemoryStream(content, false);
        }
    }

    public sealed class LinkedResource
    {
        readonly byte[] content;

        internal LinkedResource(byte[] content, string fileName, ContentType contentType, MessageId contentId, string contentLocation)
        {
            this.content = content;
            FileName = fileName;
            ContentType = contentType;
            ContentId = contentId;
            ContentLocation = contentLocation;
        }

        public string FileName { get; private set; }

        public ContentType ContentType { get; private set; }

        public MessageId ContentId { get; private set; }

        public string ContentLocation { get; private set; }

        public Stream GetContentStream()
        {
            return new MemoryStream(content, false);
        }
    }

    public sealed class AttachmentCollection : IEnumerable<Attachment>
    {
        readonly List<Attachment> items = new List<Attachment>();

        public int Count { get { return items.Count; } }

        internal void Add(Attachment item) { items.Add(item); }

        public IEnumerator<Attachment> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class LinkedResourceCollection : IEnumerable<LinkedResource>
    {
        readonly List<LinkedResource> items = new List<LinkedResource>();

        public int Count { get { return items.Count; } }

        internal void Add(LinkedResource item) { items.Add(item); }

        public IEnumerator<LinkedResource> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
