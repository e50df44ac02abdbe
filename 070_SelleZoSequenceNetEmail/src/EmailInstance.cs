using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace SelleZo.Sequence.Net.Email
{
    /// <summary>
    /// Represents an email instance.
    /// </summary>
    public sealed class EmailInstance
    {
        #region Public properties
        /// <summary>
        /// Gets or sets the email subject.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the email from address.
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// Gets or sets the email body content.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Gets or sets the email body content.
        /// </summary>
        internal string EmailBody { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether email with the body is in html format.
        /// </summary>
        public bool IsBodyHtml { get; set; }

        /// <summary>
        /// Gets or set the email To list.
        /// </summary>
        public EmailAddressViewList To { get; set; }

        /// <summary>
        /// Gets or set the email Carbon Copy list.
        /// </summary>
        public EmailAddressViewList CC { get; set; }

        /// <summary>
        /// Gets or set the email Blind Carbon Copy list.
        /// </summary>
        public EmailAddressViewList Bcc { get; set; }

        /// <summary>
        /// Gets or set the email priority.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Gets or set the email custom headers.
        /// </summary>
        public IDictionary<string, string> Headers { get; set; }

        object attachmentsLock = new object();
        IList<IEmailAttachmentInfo> attachments;
        /// <summary>
        /// Gets or sets the list of attachments that will be sent with an email
        /// </summary>
        public IList<IEmailAttachmentInfo> Attachments
        {
            get
            {
                // The factory runs at most once, on first read, with a double-checked lock; if it
                // returns null it will run again on the next read.
                if (attachments == null && AttachmentFactory != null)
                {
                    lock (attachmentsLock)
                    {
                        if (attachments == null)
                        {
                            attachments = AttachmentFactory();
                        }
                    }
                }
                return attachments;
            }
            // Setting a list directly bypasses the factory from then on, unless null is set.
            set { attachments = value; }
        }

        object linkedResourcesLock = new object();
        IList<IEmailAttachmentInfo> linkedResources;

        internal IList<IEmailAttachmentInfo> LinkedResources
        {
            get
            {
                // A message with no body template has no linked resources: an empty list, made
                // once under the lock, so that sending it does not fail on a null list.
                if (linkedResources == null)
                {
                    lock (linkedResourcesLock)
                    {
                        if (linkedResources == null)
                            linkedResources = new List<IEmailAttachmentInfo>();
                    }
                }
                return linkedResources;
            }
            set { linkedResources = value; }
        }

        /// <summary>
        /// Gets or sets the delegate to create the attachments at schedule time.
        /// </summary>
        public Func<IList<IEmailAttachmentInfo>> AttachmentFactory { get; set; }
        #endregion
    }

    #region Transformations
    static class MailMessageExtensions
    {
        internal static void InitializeFromEmailInstance(this MailMessage mailMessage, EmailInstance emailInstance)
        {
            // Throws if From is null or not a valid address format, before any recipients are
            // added.
            mailMessage.From = new MailAddress(emailInstance.From);

            // To, CC, Bcc and Headers must be non-null; a null list throws on enumeration.
            mailMessage.To.AddRange(emailInstance.To);
            mailMessage.CC.AddRange(emailInstance.CC);
            mailMessage.Bcc.AddRange(emailInstance.Bcc);

            // Cast straight to MailPriority, so the int must hold a defined MailPriority value to
            // mean anything.
            mailMessage.Priority = (MailPriority)emailInstance.Priority;

            mailMessage.Headers.AddRange(emailInstance.Headers);

            mailMessage.Subject = emailInstance.Subject;
            // Always sent as HTML regardless of the instance's IsBodyHtml.
            mailMessage.IsBodyHtml = true;
            mailMessage.Body = emailInstance.EmailBody;

            // Reading Attachments may invoke the factory here; a null result or null
            // LinkedResources throws on enumeration.
            mailMessage.Attachments.AddRange(emailInstance.Attachments);
            mailMessage.Attachments.AddLinkedResources(emailInstance.LinkedResources);
        }

        static void AddRange(this MailAddressCollection mailAddressCollection, IList<string> mailAddressList)
        {
            foreach (var item in mailAddressList)
            {
                mailAddressCollection.Add(item);
            }
        }

        static void AddRange(this System.Collections.Specialized.NameValueCollection nameValueCollection, IDictionary<string, string> dictionaryCollection)
        {
            foreach (var item in dictionaryCollection)
            {
                nameValueCollection.Add(item.Key, item.Value);
            }
        }

        static void AddRange(this AttachmentCollection attachmentCollection, IList<IEmailAttachmentInfo> attachmentsInfo)
        {
            foreach (var item in attachmentsInfo)
            {
                // The stream stays owned by the attachment and is released when the attachment or
                // message is disposed.
                var mem = new System.IO.MemoryStream(item.Content);
                attachmentCollection.Add(
                    new System.Net.Mail.Attachment(mem, item.FileName)
                    );
            }
        }

        static void AddLinkedResources(this AttachmentCollection attachmentCollection, IList<IEmailAttachmentInfo> attachmentsInfo)
        {
            foreach (var item in attachmentsInfo)
            {
                var mem = new System.IO.MemoryStream(item.Content);
                var attachment = new System.Net.Mail.Attachment(mem, item.FileName, item.ContentType);

                // The "N" format gives 32 hex digits without dashes, used as the Content-ID that
                // HTML references as cid:.
                var uniqueId = item.Id.ToString("N");

                attachment.ContentId = uniqueId;
                // All three dates share one timestamp, taken once in UTC.
                attachment.ContentDisposition.CreationDate = DateTime.UtcNow;
                attachment.ContentDisposition.ModificationDate = attachment.ContentDisposition.CreationDate;
                attachment.ContentDisposition.ReadDate = attachment.ContentDisposition.CreationDate;
                attachment.ContentDisposition.Inline = true;

                // The file name is replaced by the Content-ID so the inline part is named after
                // it, not the original file.
                attachment.ContentDisposition.FileName = uniqueId;
                attachment.ContentDisposition.DispositionType = System.Net.Mime.DispositionTypeNames.Inline;

                attachmentCollection.Add(attachment);
            }
        }
    }
    #endregion
}
