/*
 * Extension methods that map Rebex mail and MIME types to the listener's model types. Each
 * collection converter builds a new model collection and converts the items one by one, keeping
 * their order. Addresses with a blank address are dropped. Attachment and linked resource content
 * is copied in full into byte arrays, and file names longer than 255 characters are shortened
 * while keeping the extension.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Rebex.Mail;
using Model = SelleZo.Sequence.Jobs.Listeners.Email; // the model classes are in the contracts namespace

namespace SelleZo.Sequence.Jobs.Listeners.Email.Utility
{
    internal static class Convert
    {
        /// <summary>
        /// Returns null when the address is null, empty or whitespace, so callers must check before
        /// using the result.
        /// </summary>
        internal static Model.MailAddress ConvertToMailAddress(this Rebex.Mime.Headers.MailAddress mailAddress)
        {
            if (!string.IsNullOrWhiteSpace(mailAddress.Address))
            {
                return new Model.MailAddress(
                   mailAddress.Address,
                   mailAddress.DisplayName);
            }

            return null;
        }

        /// <summary>
        /// The result is never null: empty input gives an empty collection, and blank addresses are
        /// skipped. For example, "a@x" plus a blank entry yields one address.
        /// </summary>
        internal static Model.MailAddressCollection ConvertToMailAddressCollection(this Rebex.Mime.Headers.MailAddressCollection mailAddressCollection)
        {
            Model.MailAddressCollection toMailAddressCollection = new Model.MailAddressCollection();
            foreach (Rebex.Mime.Headers.MailAddress mailAddress in mailAddressCollection)
            {
                Model.MailAddress convertedMailAddress = ConvertToMailAddress(mailAddress);
                if (convertedMailAddress != null)
                {
                    toMailAddressCollection.Add(convertedMailAddress);
                }
            }
            
            return toMailAddressCollection;
        }

        internal static Model.MailHeader ConvertToMailHeader(this Rebex.Mime.MimeHeader header)
        {
            // The header value object is stored as its ToString text.
            return new Model.MailHeader(header.Name, header.Value.ToString());
        }

        internal static Model.MailHeaderCollection ConvertToMailHeaderCollection(this Rebex.Mime.MimeHeaderCollection headerCollection)
        {
            Model.MailHeaderCollection toMailHeaderCollection = new Model.MailHeaderCollection();
            foreach (Rebex.Mime.MimeHeader mailHeader in headerCollection)
            {
                toMailHeaderCollection.Add(ConvertToMailHeader(mailHeader));
            }

            return toMailHeaderCollection;
        }

        /// <summary>
        /// Every priority other than Low and High, including any unrecognized value, maps to
        /// Normal.
        /// </summary>
        internal static Model.MailPriority ConvertToMailPriority(this Rebex.Mail.MailPriority priority)
        {
            if (priority == Rebex.Mail.MailPriority.Low)
            {
                return Model.MailPriority.Low;
            }
            else if (priority == Rebex.Mail.MailPriority.High)
            {
                return Model.MailPriority.High;
            }
            else
            {
                return Model.MailPriority.Normal;
            }
        }

        /// <summary>
        /// Only the Id string of each message id is kept.
        /// </summary>
        internal static StringCollection ConvertToStringCollection(this Rebex.Mime.Headers.MessageIdCollection messageIdCollection)
        {
            StringCollection stringCollection = new StringCollection();
            foreach (Rebex.Mime.Headers.MessageId messageId in messageIdCollection)
            {
                stringCollection.Add(messageId.Id);
            }

            return stringCollection;
        }

        internal static Model.Attachment ConvertToAttachment(this Rebex.Mail.Attachment attachment)
        {
            // The buffer holds at most 4096 bytes: a 1000-byte stream gets a 1000-byte buffer,
            // while a 10000-byte stream is read in chunks of up to 4096. An empty stream gets a
            // zero-length buffer, so the first Read returns 0 and fileBytes is empty. The content
            // stream must support Length, or Stream throws NotSupportedException.
            long bufferLength = 4096;

            byte[] fileBytes = null;

            using (Stream originalStream = attachment.GetContentStream())
            {
                byte[] buffer = new byte[originalStream.Length < bufferLength ? originalStream.Length : bufferLength];
                int numberOfBytesRead = 0;
                long totalBytesRead = 0;

                using (MemoryStream copyStream = new MemoryStream())
                {
                    while ((numberOfBytesRead = originalStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        copyStream.Write(buffer, 0, numberOfBytesRead);
                        totalBytesRead += numberOfBytesRead;
                    }

                    if (copyStream.CanSeek && copyStream.CanWrite)
                    {
                        copyStream.SetLength(totalBytesRead);
                    }

                    fileBytes = copyStream.ToArray();
                }
            }

            // DisplayName is used when it is non-empty and its extension matches FileName's
            // extension, ignoring case; otherwise FileName is used. For example, "Report.PDF" with
            // "r1.pdf" keeps "Report.PDF", but "Report" with "r1.pdf" gives "r1.pdf".
            return new Model.Attachment(
                fileName: LimitFileNameTo255Chars(
                    !string.IsNullOrEmpty(attachment.DisplayName) && GetExtension(attachment.DisplayName).Equals(GetExtension(attachment.FileName), StringComparison.OrdinalIgnoreCase) ?
                    attachment.DisplayName : attachment.FileName),
                contentId: attachment.ContentId?.Id,
                contentLocation: attachment.ContentLocation,
                mediaType: attachment.ContentType.MediaType,
                size: fileBytes.Length,
                fileBytes: fileBytes,
                attachmentType: Model.AttachmentType.Attachment);
        }

        /// <summary>
        /// The content is copied the same way as for attachments, but the name always comes from
        /// FileName and the type is LinkedResource.
        /// </summary>
        internal static Model.Attachment ConvertToAttachment(this Rebex.Mail.LinkedResource linkedResource)
        {
            long bufferLength = 4096;

            byte[] fileBytes = null;

            using (Stream originalStream = linkedResource.GetContentStream())
            {
                byte[] buffer = new byte[originalStream.Length < bufferLength ? originalStream.Length : bufferLength];
                int numberOfBytesRead = 0;
                long totalBytesRead = 0;

                using (MemoryStream copyStream = new MemoryStream())
                {
                    while ((numberOfBytesRead = originalStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        copyStream.Write(buffer, 0, numberOfBytesRead);
                        totalBytesRead += numberOfBytesRead;
                    }

                    if (copyStream.CanSeek && copyStream.CanWrite)
                    {
                        copyStream.SetLength(totalBytesRead);
                    }

                    fileBytes = copyStream.ToArray();
                }
            }

            return new Model.Attachment(
                fileName: LimitFileNameTo255Chars(linkedResource.FileName),
                contentId: linkedResource.ContentId?.Id,
                contentLocation: linkedResource.ContentLocation,
                mediaType: linkedResource.ContentType.MediaType,
                size: fileBytes.Length,
                fileBytes: fileBytes,
                attachmentType: Model.AttachmentType.LinkedResource);
        }

        /// <summary>
        /// Items map one to one, so a failure on any attachment throws out of the whole collection
        /// conversion.
        /// </summary>
        internal static Model.AttachmentCollection ConvertToAttachmentCollection(this Rebex.Mail.AttachmentCollection attachmentCollection)
        {
            Model.AttachmentCollection convertedAttachmentCollection = new Model.AttachmentCollection();

            foreach (Rebex.Mail.Attachment attachment in attachmentCollection)
            {
                convertedAttachmentCollection.Add(ConvertToAttachment(attachment));
            }

            return convertedAttachmentCollection;
        }

        internal static Model.AttachmentCollection ConvertToAttachmentCollection(this Rebex.Mail.LinkedResourceCollection linkedResourceCollection)
        {
            Model.AttachmentCollection convertedAttachmentCollection = new Model.AttachmentCollection();

            foreach (Rebex.Mail.LinkedResource linkedResource in linkedResourceCollection)
            {
                convertedAttachmentCollection.Add(ConvertToAttachment(linkedResource));
            }

            return convertedAttachmentCollection;
        }

        /// <summary>
        /// Null or empty input is returned unchanged. A name with no dot gives an empty string;
        /// otherwise the result runs from the last dot, including the dot, so "a.tar.gz" gives
        /// ".gz".
        /// </summary>
        static string GetExtension(string fileName)
        {
            if(string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            int indexOfLastDot = fileName.LastIndexOf('.');
            if(indexOfLastDot == -1)
            {
                return string.Empty;
            }

            return fileName.Substring(indexOfLastDot);
        }

        /// <summary>
        /// Returns the part before the last dot, so "a.tar.gz" gives "a.tar"; a name with no dot is
        /// returned whole.
        /// </summary>
        static string GetFileNameWithoutExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            int indexOfLastDot = fileName.LastIndexOf('.');
            if (indexOfLastDot == -1)
            {
                return fileName;
            }

            return fileName.Substring(0, indexOfLastDot);
        }

        /// <summary>
        /// The name part is cut so that it, plus "..." and the extension, totals exactly 255
        /// characters. For a 300-character name ending in ".pdf", numberOfChars is 255 - 4 - 3 =
        /// 248, so the result is 248 + 3 + 4 = 255 characters.
        /// </summary>
        static string LimitFileNameTo255Chars(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || fileName.Length <= 255)
            {
                return fileName;
            }

            string extension = GetExtension(fileName);
            string name = GetFileNameWithoutExtension(fileName);

            int numberOfChars = 255 - extension.Length - 3;

            // An extension too long to fit is not kept apart; the name is cut to 255 characters.
            if (numberOfChars < 0)
            {
                return fileName.Substring(0, 255);
            }

            return string.Format("{0}...{1}", name.Substring(0, numberOfChars), extension);
        }
    }
}
