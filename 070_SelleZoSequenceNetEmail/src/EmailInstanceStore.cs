/*
 * Persists built email instances to the EmailMessages and EmailMessageAttachments tables and reads
 * a stored message back. Address lists and headers are stored as small XML documents, written and
 * parsed by paired serialize and deserialize helpers. Saving runs inside a read-committed
 * transaction scope with a 180-second timeout, and all rows go out in one SubmitChanges call.
 * Reading maps the first row the query returns and leaves attachments to a factory. In the nested
 * attachment record, the content, type and length getters each call EnsureAttachmentContent first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Transactions;

namespace SelleZo.Sequence.Net.Email
{
    using Data;
    using Linq;
    using SelleZo.Sequence.Net.Email.Utility;

    internal sealed partial class EmailInstanceStore
    {
        /// <summary>
        /// Each save or read opens its own data context from this factory and disposes it
        /// afterwards.
        /// </summary>
        private readonly Func<DataContext> dataContextFactory;

        internal EmailInstanceStore(Func<DataContext> dataContextFactory)
        {
            this.dataContextFactory = dataContextFactory;
        }

        /// <summary>
        /// Builds one message row plus one attachment row per attachment, then submits them
        /// together before completing the scope. If anything throws, Complete is never reached and
        /// the transaction is not committed.
        /// </summary>
        internal void SaveInstance(EmailInstance instance)
        {
            TransactionOptions transactionOptions = new System.Transactions.TransactionOptions
            {
                IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted,
                Timeout = TimeSpan.FromSeconds(180)
            };
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                using (DataContext container = dataContextFactory.Invoke())
                {
                    IDataTable emails = container.GetDataTable("EmailMessages");

                    IDataRow email = emails.CreateRow();
                    email.SetField<string>("Subject", instance.Subject);
                    email.SetField<string>("Body", instance.Body);

                    email.SetField<string>("To", GetSerializedList(instance.To));
                    email.SetField<string>("CC", GetSerializedList(instance.CC));
                    email.SetField<string>("Bcc", GetSerializedList(instance.Bcc));

                    // The sender must not be null here, since ToString is called on it directly.
                    email.SetField<string>("From", instance.From.ToString());

                    email.SetField<string>("Headers", GetSerializedCollection(instance.Headers));

                    email.SetField<int>("Priority", instance.Priority);

                    // We are sending all the date time in UTC to the database server.
                    email.SetField<DateTime>("Date", DateTime.UtcNow);
                    emails.InsertOnSubmit(email);

                    IDataTable emailMessageAttachments = container.GetDataTable("EmailMessageAttachments");
                    // Each attachment row gets a new Guid and is filled through a single
                    // AttachmentEntity field.
                    foreach (var attachment in instance.Attachments)
                    {
                        AttachmentEntity attachmentData = new AttachmentEntity();
                        attachmentData.Id = Guid.NewGuid();
                        attachmentData.FileName = attachment.FileName;
                        attachmentData.ContentType = attachment.ContentType.ToString();
                        attachmentData.ContentLength = attachment.ContentLength;
                        attachmentData.Content = attachment.Content;

                        IDataRow attachRow = emailMessageAttachments.CreateRow();
                        attachRow.SetField<AttachmentEntity>("Attachment", attachmentData);
                        emailMessageAttachments.InsertOnSubmit(attachRow);
                    }

                    container.SubmitChanges();
                }
                // Complete marks the transaction for commit only after SubmitChanges has returned
                // without error.
                scope.Complete();
            }
        }

        /// <summary>
        /// Returns null when the query yields no row. Otherwise it maps the first row back,
        /// reversing the XML encoding of addresses and headers. Attachments are not read here: the
        /// instance gets GetAttachments as a factory to call later.
        /// </summary>
        internal EmailInstance GetInstance()
        {
            EmailInstance instance = null;

            using (DataContext container = dataContextFactory.Invoke())
            {
                var newMessage = container.GetDataQuery("EmailMessages").FirstOrDefault();
                if (newMessage != null)
                {
                    instance = new EmailInstance();
                    instance.From = newMessage.Field<string>("from");

                    instance.To = GetDeserializedList(newMessage.Field<string>("to"));
                    instance.CC = GetDeserializedList(newMessage.Field<string>("cc"));
                    instance.Bcc = GetDeserializedList(newMessage.Field<string>("bcc"));

                    instance.Subject = newMessage.Field<string>("subject");
                    instance.Body = newMessage.Field<string>("body");

                    instance.Priority = newMessage.Field<int>("priority");

                    instance.Headers = GetDeserializedDictionary(newMessage.Field<string>("headers"));

                    instance.AttachmentFactory = GetAttachments;


                }
            }
            return instance;
        }

        /// <summary>
        /// Writes the list as a "List" document with one "String" element per entry. Each entry
        /// passes through XmlEncode before XmlWriter escapes it, and GetDeserializedList reverses
        /// both steps. An empty list gives a "List" element with no children.
        /// </summary>
        private string GetSerializedList(IList<string> list)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement("List");
                foreach (var item in list)
                {
                    writer.WriteStartElement("String");
                    writer.WriteString(item.XmlEncode());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndDocument();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Collects every text node in document order, so each "String" element with text becomes
        /// one entry, decoded with XmlDecode. A null input makes StringReader throw.
        /// </summary>
        private EmailAddressViewList GetDeserializedList(string serializedList)
        {
            EmailAddressViewList list = new EmailAddressViewList();
            using (XmlReader reader = XmlReader.Create(new StringReader(serializedList)))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Text:
                            list.Add(reader.Value.XmlDecode());
                            break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Writes one "Item" element per entry inside a "Dictionary" root, with the key and value
        /// as attributes, each passed through XmlEncode.
        /// </summary>
        private string GetSerializedCollection(IDictionary<string, string> collection)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement("Dictionary");
                foreach (var item in collection)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteStartAttribute("Key");
                    writer.WriteString(item.Key.XmlEncode());
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("Value");
                    writer.WriteString(item.Value.XmlEncode());
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndDocument();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds an entry for each element named Item, in any letter case, reading its Key and Value
        /// attributes. A repeated key makes Add throw, and the reader returns null for a missing
        /// attribute.
        /// </summary>
        private static IDictionary<string, string> GetDeserializedDictionary(string collection)
        {
            var dictionary = new Dictionary<string, string>();
            using (XmlReader reader = XmlReader.Create(new StringReader(collection)))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (String.Equals(reader.Name, "Item", StringComparison.OrdinalIgnoreCase))
                                dictionary.Add(reader["Key"].XmlDecode(), reader["Value"].XmlDecode());
                            break;
                    }
                }
            }
            return dictionary;
        }

        private partial class PersistedEmailAttachmentInfo : IEmailAttachmentInfo
        {
            public Guid Id { get; set; }

            public string FileName { get; set; }

            /// <summary>
            /// The type, length and content are read-only in effect: their setters discard values,
            /// and each getter calls EnsureAttachmentContent before returning its backing field.
            /// </summary>
            public string ContentType
            {
                get
                {
                    EnsureAttachmentContent();
                    return this.contentType;
                }
                set { }
            }

            public int ContentLength
            {
                get
                {
                    EnsureAttachmentContent();
                    return this.contentLength;
                }
                set { }
            }

            public byte[] Content
            {
                get
                {
                    EnsureAttachmentContent();
                    return this.content;
                }
                set { }
            }

            internal Func<DataContext> DataContextFactory { get; set; }
            private bool isContentInitialized;
            private object contentInitializerLock = new object();
            private string contentType;
            private int contentLength;
            private byte[] content;
        }
    }
}
