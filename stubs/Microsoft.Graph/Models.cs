// Stand-in for the Microsoft Graph client's mail model (see GraphServiceClient.cs): the resources
// part 017 reads, filled from the service's JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Graph
{
    public enum BodyType
    {
        Text,
        Html
    }

    public enum Importance
    {
        Low,
        Normal,
        High
    }

    public class Entity
    {
        public string Id { get; set; }

        internal static string Text(IDictionary<string, object> json, string name)
        {
            object value;
            return json != null && json.TryGetValue(name, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }

        internal static IDictionary<string, object> Object(IDictionary<string, object> json, string name)
        {
            object value;
            return json != null && json.TryGetValue(name, out value) ? value as IDictionary<string, object> : null;
        }

        internal static IEnumerable<IDictionary<string, object>> Array(IDictionary<string, object> json, string name)
        {
            object value;
            return json != null && json.TryGetValue(name, out value) && value is IEnumerable ? ((IEnumerable)value).OfType<IDictionary<string, object>>() : Enumerable.Empty<IDictionary<string, object>>();
        }

        internal static T? Enum<T>(IDictionary<string, object> json, string name) where T : struct
        {
            string text = Text(json, name);
            T value;
            return text != null && System.Enum.TryParse(text, true, out value) ? value : (T?)null;
        }

        internal static DateTimeOffset? Date(IDictionary<string, object> json, string name)
        {
            string text = Text(json, name);
            return text == null ? (DateTimeOffset?)null : DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }
    }

    public class MailFolder : Entity
    {
        public string DisplayName { get; set; }

        internal static MailFolder FromJson(IDictionary<string, object> json)
        {
            return new MailFolder { Id = Text(json, "id"), DisplayName = Text(json, "displayName") };
        }
    }

    public class EmailAddress
    {
        public string Address { get; set; }

        public string Name { get; set; }
    }

    public class Recipient
    {
        public EmailAddress EmailAddress { get; set; }

        internal static Recipient FromJson(IDictionary<string, object> json)
        {
            if (json == null)
                return null;
            IDictionary<string, object> address = Entity.Object(json, "emailAddress");
            return new Recipient { EmailAddress = address == null ? null : new EmailAddress { Address = Entity.Text(address, "address"), Name = Entity.Text(address, "name") } };
        }
    }

    public class InternetMessageHeader
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class ItemBody
    {
        public BodyType? ContentType { get; set; }

        public string Content { get; set; }

        internal static ItemBody FromJson(IDictionary<string, object> json)
        {
            return json == null ? null : new ItemBody { ContentType = Entity.Enum<BodyType>(json, "contentType"), Content = Entity.Text(json, "content") };
        }
    }

    public class Attachment : Entity
    {
        public string Name { get; set; }

        public string ContentType { get; set; }

        public int? Size { get; set; }

        public bool? IsInline { get; set; }

        internal static Attachment FromJson(IDictionary<string, object> json)
        {
            // Any @odata.type other than a file attachment, such as an item or reference
            // attachment, becomes a plain Attachment in this stub, whereas the Graph client
            // deserializes those into their own derived types.
            Attachment attachment = Text(json, "@odata.type") == "#microsoft.graph.fileAttachment"
                ? new FileAttachment
                {
                    ContentId = Text(json, "contentId"),
                    ContentLocation = Text(json, "contentLocation"),
                    ContentBytes = Text(json, "contentBytes") == null ? null : Convert.FromBase64String(Text(json, "contentBytes")),
                }
                : new Attachment();
            attachment.Id = Text(json, "id");
            attachment.Name = Text(json, "name");
            attachment.ContentType = Text(json, "contentType");
            attachment.Size = Text(json, "size") == null ? (int?)null : int.Parse(Text(json, "size"), CultureInfo.InvariantCulture);
            attachment.IsInline = Text(json, "isInline") == null ? (bool?)null : bool.Parse(Text(json, "isInline"));
            return attachment;
        }
    }

    public class FileAttachment : Attachment
    {
        public string ContentId { get; set; }

        public string ContentLocation { get; set; }

        public byte[] ContentBytes { get; set; }
    }

    public class Message : Entity
    {
        public IEnumerable<Recipient> ToRecipients { get; set; }

        public IEnumerable<Recipient> ReplyTo { get; set; }

        public IEnumerable<Recipient> BccRecipients { get; set; }

        public IEnumerable<Recipient> CcRecipients { get; set; }

        public Recipient From { get; set; }

        public Recipient Sender { get; set; }

        public IEnumerable<InternetMessageHeader> InternetMessageHeaders { get; set; }

        public Importance? Importance { get; set; }

        public DateTimeOffset? SentDateTime { get; set; }

        public DateTimeOffset? ReceivedDateTime { get; set; }

        public bool? HasAttachments { get; set; }

        public string Subject { get; set; }

        public ItemBody Body { get; set; }

        public string BodyPreview { get; set; }

        public ItemBody UniqueBody { get; set; }

        public IMessageAttachmentsCollectionPage Attachments { get; set; }

        public string InternetMessageId { get; set; }

        internal static Message FromJson(IDictionary<string, object> json)
        {
            // Attachments is always a non-null page here, empty when the JSON has no attachments
            // array, whereas the Graph client leaves the property null unless attachments were
            // returned with the message.
            var attachments = new MessageAttachmentsCollectionPage();
            foreach (IDictionary<string, object> attachment in Array(json, "attachments"))
                attachments.Add(Attachment.FromJson(attachment));
            // A recipient array missing from the JSON gives an empty list here, not the null the
            // Graph client leaves for an absent property; only InternetMessageHeaders stays null
            // when its key is absent.
            return new Message
            {
                Id = Text(json, "id"),
                ToRecipients = Array(json, "toRecipients").Select(Recipient.FromJson).ToList(),
                ReplyTo = Array(json, "replyTo").Select(Recipient.FromJson).ToList(),
                BccRecipients = Array(json, "bccRecipients").Select(Recipient.FromJson).ToList(),
                CcRecipients = Array(json, "ccRecipients").Select(Recipient.FromJson).ToList(),
                From = Recipient.FromJson(Object(json, "from")),
                Sender = Recipient.FromJson(Object(json, "sender")),
                InternetMessageHeaders = json.ContainsKey("internetMessageHeaders")
                    ? Array(json, "internetMessageHeaders").Select(h => new InternetMessageHeader { Name = Text(h, "name"), Value = Text(h, "value") }).ToList()
                    : null,
                Importance = Enum<Importance>(json, "importance"),
                SentDateTime = Date(json, "sentDateTime"),
                ReceivedDateTime = Date(json, "receivedDateTime"),
                HasAttachments = Text(json, "hasAttachments") == null ? (bool?)null : bool.Parse(Text(json, "hasAttachments")),
                Subject = Text(json, "subject"),
                Body = ItemBody.FromJson(Object(json, "body")),
                BodyPreview = Text(json, "bodyPreview"),
                UniqueBody = ItemBody.FromJson(Object(json, "uniqueBody")),
                Attachments = attachments,
                InternetMessageId = Text(json, "internetMessageId"),
            };
        }
    }

    public interface ICollectionPage<T> : IList<T>
    {
    }

    public class CollectionPage<T> : List<T>, ICollectionPage<T>
    {
    }

    public interface IMessageAttachmentsCollectionPage : ICollectionPage<Attachment>
    {
    }

    /// <summary>
    /// This page holds only what the message JSON listed and has no next-page request, unlike the
    /// Graph client's page.
    /// </summary>
    internal sealed class MessageAttachmentsCollectionPage : CollectionPage<Attachment>, IMessageAttachmentsCollectionPage
    {
    }
}
