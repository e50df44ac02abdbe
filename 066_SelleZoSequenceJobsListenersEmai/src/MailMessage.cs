/*
 * Holds a received e-mail as a read-only record and turns its collection fields into small XML
 * strings and back. The constructor swaps null collections for empty ones, so afterwards only
 * Sender, the strings, the dates and MessageContent can be null. The serializing methods write
 * through Write, and the matching readers parse through Read, which accepts both a single element
 * and a wrapper of such elements. Null input serializes to null, and null or empty text reads back
 * as an empty collection.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// A message an e-mail listener read from a mailbox, as it hands it on as its job message
    /// (the listeners build it, the listener activity stores its fields
    /// and its collections as XML text).
    /// </summary>
    [Serializable]
    public sealed class MailMessage
    {
        public MailMessage(string messageId, string envelopeAddress, MailAddressCollection to, MailAddressCollection replyTo,
            MailAddressCollection bcc, MailAddressCollection cc, MailAddressCollection from, MailAddress sender,
            string subject, string body, string plainTextBody, DateTime? date, MailHeaderCollection headers, MailPriority priority,
            DateTime? receivedDate, StringCollection inReplyTo, AttachmentCollection attachments, AttachmentCollection resources,
            Attachment msg = null)
        {
            this.MessageId = messageId;
            // The envelopeAddress argument is stored as EnvelopeId.
            this.EnvelopeId = envelopeAddress;
            this.To = to ?? new MailAddressCollection();
            this.ReplyTo = replyTo ?? new MailAddressCollection();
            this.Bcc = bcc ?? new MailAddressCollection();
            this.CC = cc ?? new MailAddressCollection();
            this.From = from ?? new MailAddressCollection();
            this.Sender = sender;
            this.Subject = subject;
            // The body argument becomes BodyHtml and plainTextBody becomes BodyText.
            this.BodyHtml = body;
            this.BodyText = plainTextBody;
            this.Date = date;
            this.Headers = headers ?? new MailHeaderCollection();
            this.Priority = priority;
            this.ReceivedDate = receivedDate;
            this.InReplyTo = inReplyTo ?? new StringCollection();
            this.Attachments = attachments ?? new AttachmentCollection();
            this.Resources = resources ?? new AttachmentCollection();
            this.MessageContent = msg;
        }

        /// <summary>
        /// All properties are set only by the constructor.
        /// </summary>
        public string MessageId { get; private set; }

        public string EnvelopeId { get; private set; }

        public MailAddressCollection To { get; private set; }

        public MailAddressCollection ReplyTo { get; private set; }

        public MailAddressCollection Bcc { get; private set; }

        public MailAddressCollection CC { get; private set; }

        public MailAddressCollection From { get; private set; }

        public MailAddress Sender { get; private set; }

        public string Subject { get; private set; }

        public string BodyHtml { get; private set; }

        public string BodyText { get; private set; }

        public DateTime? Date { get; private set; }

        public MailHeaderCollection Headers { get; private set; }

        public MailPriority Priority { get; private set; }

        public DateTime? ReceivedDate { get; private set; }

        public StringCollection InReplyTo { get; private set; }

        public AttachmentCollection Attachments { get; private set; }

        public AttachmentCollection Resources { get; private set; }

        /// <summary>
        /// The raw message as a file, when the listener was asked to keep it.
        /// </summary>
        public Attachment MessageContent { get; private set; }

        public static string GetSerializedMailAddress(MailAddress address)
        {
            if (address == null)
            {
                return null;
            }

            // The element's content is the address's own IXmlSerializable output.
            // GetMailAddressCollection reads it back as a one-item collection, looking for Address
            // and DisplayName children.
            return Write(writer =>
            {
                writer.WriteStartElement("MailAddress");
                ((IXmlSerializable)address).WriteXml(writer);
                writer.WriteEndElement();
            });
        }

        /// <summary>
        /// An empty collection gives an empty MailAddresses element and null gives null; both read
        /// back as an empty collection.
        /// </summary>
        public static string GetSerializedMailAddressCollection(MailAddressCollection addresses)
        {
            if (addresses == null)
            {
                return null;
            }

            return Write(writer =>
            {
                writer.WriteStartElement("MailAddresses");
                foreach (MailAddress address in addresses)
                {
                    writer.WriteStartElement("MailAddress");
                    ((IXmlSerializable)address).WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            });
        }

        public static string GetSerializedMailHeaderCollection(MailHeaderCollection headers)
        {
            if (headers == null)
            {
                return null;
            }

            return Write(writer =>
            {
                writer.WriteStartElement("MailHeaders");
                // Each header becomes a MailHeader element with Name and Value children. A null
                // name or value is written as an empty element and reads back as an empty string.
                foreach (MailHeader header in headers)
                {
                    writer.WriteStartElement("MailHeader");
                    writer.WriteElementString("Name", header.Name);
                    writer.WriteElementString("Value", header.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            });
        }

        public static string GetSerializedStringCollection(StringCollection values)
        {
            if (values == null)
            {
                return null;
            }

            return Write(writer =>
            {
                writer.WriteStartElement("Strings");
                // A null entry is written as an empty String element and reads back as an empty
                // string.
                foreach (string value in values)
                {
                    writer.WriteElementString("String", value);
                }
                writer.WriteEndElement();
            });
        }

        /// <summary>
        /// Reads back the text of <see cref="GetSerializedMailAddressCollection"/> or of
        /// <see cref="GetSerializedMailAddress"/>; empty for null.
        /// </summary>
        public static MailAddressCollection GetMailAddressCollection(string serialized)
        {
            var addresses = new MailAddressCollection();
            foreach (XElement address in Read(serialized, "MailAddress"))
            {
                // An element missing its Address or DisplayName child gives null for that part.
                addresses.Add(new MailAddress((string)address.Element("Address"), (string)address.Element("DisplayName")));
            }

            return addresses;
        }

        public static MailHeaderCollection GetMailHeaderCollection(string serialized)
        {
            var headers = new MailHeaderCollection();
            foreach (XElement header in Read(serialized, "MailHeader"))
            {
                headers.Add(new MailHeader((string)header.Element("Name"), (string)header.Element("Value")));
            }

            return headers;
        }

        public static StringCollection GetStringCollection(string serialized)
        {
            var values = new StringCollection();
            foreach (XElement value in Read(serialized, "String"))
            {
                values.Add(value.Value);
            }

            return values;
        }

        /// <summary>
        /// Empty text parses nothing. Otherwise the root itself is the one item when its name
        /// matches, as for a single serialized address; else its direct children of that name are
        /// taken and other elements are ignored. Malformed text makes XElement.Parse throw.
        /// </summary>
        static XElement[] Read(string serialized, string elementName)
        {
            if (string.IsNullOrEmpty(serialized))
            {
                return new XElement[0];
            }

            XElement root = XElement.Parse(serialized);
            return root.Name == elementName ? new[] { root } : root.Elements(elementName).ToArray();
        }

        static string Write(Action<XmlWriter> write)
        {
            var text = new StringBuilder();
            // Omitting the declaration makes the text start at the root element, so it can be
            // embedded or handed straight to Read.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                write(writer);
            }

            // The text is read only after the using block disposes the writer, which flushes its
            // buffered output; read earlier, it could be incomplete.
            return text.ToString();
        }
    }
}
