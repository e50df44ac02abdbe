/*
 * Converts Microsoft Graph message parts (recipients, importance, file attachments, internet
 * headers and the raw body) into MailAddress, MailPriority, Attachment and MailHeader collections.
 * Every member is a stateless extension method, so they can be called in any order on a fetched
 * Graph Message or its attachment page. Recipients with no usable address are dropped rather than
 * raising errors. File attachments are split into regular and inline sets by their IsInline flag.
 */
using Microsoft.Graph;
using SelleZo.Sequence.Jobs.Listeners.Email.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Jobs.Listeners.Email.GraphApi.Utility
{
    internal static class GraphApiConverter
    {
        /// <summary>
        /// Returns null, not an exception, when the recipient, its EmailAddress or the address is
        /// null, empty or whitespace. The display name is passed through as-is and may be null.
        /// </summary>
        internal static MailAddress ConvertToMailAddress(this Recipient recipient)
        {
            return !string.IsNullOrWhiteSpace(recipient?.EmailAddress?.Address) ?
                new MailAddress(recipient.EmailAddress.Address, recipient.EmailAddress.Name) :
                null;
        }

        /// <summary>
        /// Skips recipients that ConvertToMailAddress maps to null, so three recipients with one
        /// blank address yield a collection of two. An empty input gives an empty collection, but a
        /// null enumerable throws in the foreach.
        /// </summary>
        internal static MailAddressCollection ConvertToMailAddressCollection(this IEnumerable<Recipient> recipients)
        {
            MailAddressCollection mailAddressCollection = new MailAddressCollection();

            foreach (Recipient recipient in recipients)
            {
                MailAddress mailAddress = recipient.ConvertToMailAddress();

                if (mailAddress != null)
                {
                    mailAddressCollection.Add(mailAddress);
                }
            }

            return mailAddressCollection;
        }

        /// <summary>
        /// Single-recipient overload that wraps one recipient in a collection. When the address is
        /// missing, the collection is empty rather than null.
        /// </summary>
        internal static MailAddressCollection ConvertToMailAddressCollection(this Recipient recipient)
        {
            MailAddressCollection mailAddressCollection = new MailAddressCollection();

            if (!string.IsNullOrWhiteSpace(recipient?.EmailAddress?.Address))
            {
                mailAddressCollection.Add(new MailAddress(recipient.EmailAddress.Address, recipient.EmailAddress.Name));
            }

            return mailAddressCollection;
        }

        /// <summary>
        /// A null importance, or any value other than Low, Normal or High, falls through to Normal.
        /// </summary>
        internal static MailPriority ConvertToMailPriority(this Importance? importance)
        {
            if(importance.HasValue)
            {
                switch(importance.Value)
                {
                    case Importance.Low:
                        return MailPriority.Low;
                    case Importance.Normal:
                        return MailPriority.Normal;
                    case Importance.High:
                        return MailPriority.High;
                }
            }

            return MailPriority.Normal;
        }

        /// <summary>
        /// Keeps only FileAttachment items whose IsInline is explicitly false. Other attachment
        /// kinds and file attachments with IsInline unset are skipped. Size.Value throws if Size is
        /// null. Names are cut to 255 characters, and the result is marked
        /// AttachmentType.Attachment.
        /// </summary>
        internal static AttachmentCollection ConvertToAttachmentCollection(this IMessageAttachmentsCollectionPage messageAttachmentCollectionPage)
        {
            AttachmentCollection attachmentCollection = new AttachmentCollection();

            foreach (var attachment in messageAttachmentCollectionPage)
            {
                if (attachment is FileAttachment fileAttachment)
                {
                    if (fileAttachment.IsInline.HasValue)
                    {
                        if (!fileAttachment.IsInline.Value)
                        {
                            Attachment convertedAttachment = new Attachment(
                                fileAttachment.Name.LimitFileNameTo255Chars(),
                                fileAttachment.ContentId,
                                fileAttachment.ContentLocation,
                                fileAttachment.ContentType,
                                fileAttachment.Size.Value,
                                fileAttachment.ContentBytes,
                                AttachmentType.Attachment);

                            if (convertedAttachment != null)
                            {
                                attachmentCollection.Add(convertedAttachment);
                            }
                        }
                    }
                }
            }

            return attachmentCollection;
        }

        /// <summary>
        /// Mirrors ConvertToAttachmentCollection with the opposite IsInline test. Only file
        /// attachments with IsInline explicitly true are kept, marked LinkedResource, with
        /// ContentId and ContentLocation passed through. An unset IsInline excludes an attachment
        /// from both collections.
        /// </summary>
        internal static AttachmentCollection ConvertInlineAttachmentsToAttachmentCollection(this IMessageAttachmentsCollectionPage messageAttachmentCollectionPage)
        {
            AttachmentCollection attachmentCollection = new AttachmentCollection();

            foreach (var attachment in messageAttachmentCollectionPage)
            {
                if (attachment is FileAttachment fileAttachment)
                {
                    if (fileAttachment.IsInline.HasValue)
                    {
                        if (fileAttachment.IsInline.Value)
                        {
                            Attachment convertedAttachment = new Attachment(
                                fileAttachment.Name.LimitFileNameTo255Chars(),
                                fileAttachment.ContentId,
                                fileAttachment.ContentLocation,
                                fileAttachment.ContentType,
                                fileAttachment.Size.Value,
                                fileAttachment.ContentBytes,
                                AttachmentType.LinkedResource);

                            if (convertedAttachment != null)
                            {
                                attachmentCollection.Add(convertedAttachment);
                            }
                        }
                    }
                }
            }

            return attachmentCollection;
        }

        /// <summary>
        /// Names the file from the Graph message id plus ".eml" and strips illegal file-name
        /// characters before truncating to 255, so truncation works on the cleaned name. The
        /// content type is message/rfc822, and the size is the byte count of the raw body, which
        /// must not be null.
        /// </summary>
        internal static Attachment ConvertToMsgAttachment(this Message mailMessage, byte[] rawMailMessageBody)
        {
            return new Attachment(
                (mailMessage.Id + ".eml").RemoveIllegalCharactersFromFileName().LimitFileNameTo255Chars(),
                "message/rfc822",
                rawMailMessageBody.Length,
                rawMailMessageBody);
        }

        internal static MailHeader ConvertToMailHeader(this InternetMessageHeader internetMessageHeader)
        {
            return new MailHeader(internetMessageHeader.Name, internetMessageHeader.Value);
        }

        internal static MailHeaderCollection GetMessageHeaders(this Message message)
        {
            MailHeaderCollection mailHeaders = new MailHeaderCollection();

            // A null header list yields an empty collection instead of throwing. Headers are
            // copied in order, and duplicates are kept.
            if (message.InternetMessageHeaders != null)
            {
                foreach (InternetMessageHeader internetMessageHeader in message.InternetMessageHeaders)
                {
                    mailHeaders.Add(internetMessageHeader.ConvertToMailHeader());
                }
            }

            return mailHeaders;
        }

        internal static System.Collections.Specialized.StringCollection GetInReplyTo(this Message message)
        {
            System.Collections.Specialized.StringCollection inReplyToCollection = new System.Collections.Specialized.StringCollection();
            // The name match ignores case through ToLowerInvariant, so "In-Reply-To" matches. Only
            // the first matching header is used, so the collection holds zero or one value, and a
            // null header list gives an empty collection.
            InternetMessageHeader inReplyTo = message.InternetMessageHeaders?.FirstOrDefault(p => p.Name.ToLowerInvariant() == "in-reply-to");
            if (inReplyTo != null)
            {
                inReplyToCollection.Add(inReplyTo.Value);
            }
            return inReplyToCollection;
        }
    }
}
