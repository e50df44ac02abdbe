/*
 * Turns an email definition into a concrete email instance by evaluating its expressions against a
 * message context. Build first evaluates the subject, sender, address lists and headers, then the
 * body. An HTML body can be wrapped in a named template, and any base64 images embedded in it are
 * then moved out as linked resources. Each attachment definition then produces its attachment
 * records, which can optionally be packed into a single zip.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;

namespace SelleZo.Sequence.Net.Email
{
    using Utility;
    using System.Net.Mime;
    using Expressions;
    using System.Security.Cryptography;
    using SelleZo.Sequence.Html.Transformations;

    internal sealed class EmailInstanceBuilder
    {
        private readonly EmailMessage message;

        internal EmailInstanceBuilder(EmailMessage message)
        {
            this.message = message;

        }

        /// <summary>
        /// Each call creates a fresh instance, and the values are evaluated with immediate set,
        /// using the context's expression parameters.
        /// </summary>
        internal EmailInstance Build(EmailMessageContext context)
        {
            EmailInstance email = new EmailInstance();

            email.Subject = InvokeExpression<string>(message.Subject, context);
            email.From = InvokeExpression<string>(message.From, context);
            email.To = InvokeAddressExpression(message.To, context);
            email.CC = InvokeAddressExpression(message.CC, context);
            email.Bcc = InvokeAddressExpression(message.Bcc, context);
            email.Headers = InvokeHeadersExpression(message.Headers, context);

            var body = InvokeExpression<string>(message.Body, context);

            // The definition's priority is copied when the condition's high expression equals
            // SqExpression.Empty, or when a condition exists and its high expression evaluates to
            // true. Otherwise Priority is left unassigned.
            if ((message.PriorityCondition != null ? message.PriorityCondition.HighCondition : null) == SqExpression.Empty
                || (message.PriorityCondition != null && InvokeExpression<bool>(message.PriorityCondition.HighCondition, context)))
                email.Priority = (byte)message.Priority;

            if (message.IsBodyHtml)
            {
                // A named template fills the body and moves its inline images into linked resources;
                // an HTML message without a template sends its body as it is.
                if (!string.IsNullOrEmpty(message.BodyTemplateName))
                {
                    var template = EmailTemplateDefinition.GetEmailTemplate(
                        context.ServiceProvider, message.BodyTemplateName);

                    // This dictionary ignores key case, so a lookup of "Subject" finds the
                    // "subject" entry. The address values are the evaluated list objects, not
                    // joined strings.
                    var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    values.Add("subject", email.Subject);
                    values.Add("body", body);
                    values.Add("from", email.From);
                    values.Add("to", email.To);
                    values.Add("cc", email.CC);
                    values.Add("bcc", email.Bcc);

                    var props = new EmailTemplateExpressionProperties(values);
                    // Evaluates the template with throwOnError set, which the invoker passes on as
                    // immediate evaluation.
                    body = template.TemplateInvoker.Invoke(props, true);

                    List<IEmailAttachmentInfo> linkedResources = new List<IEmailAttachmentInfo>();
                    // The rendered HTML is parsed so the transformation can swap each base64 data
                    // URI image for a cid reference and collect the decoded bytes as linked
                    // resources.
                    HtmlDocument document = HtmlDocument.LoadFromString(body);
                        EmailAttachmentInfoBase64ImageExportTransformation transformation = new 
                       EmailAttachmentInfoBase64ImageExportTransformation(linkedResources);

                        document.ApplyTransformations(transformation);

                    // EmailBody takes the transformed document, while the local body variable
                    // still holds the template output from before the images were extracted.
                    email.LinkedResources = transformation.LinkedResources;
                    email.EmailBody = document.ToString();
                }
                else
                    email.EmailBody = body;
            }
            else
            {
                // Plain-text bodies are HTML-encoded before storage, so for example "a<b" becomes
                // "a&lt;b".
                body = WebUtility.HtmlEncode(body);
                email.EmailBody = body;
            }

            

            email.IsBodyHtml = message.IsBodyHtml;
            // Body keeps the pre-extraction text: either the template output, the raw HTML, or the
            // encoded plain text. EmailBody holds the transformed version.
            email.Body = body;


            // Include all the workflow generated attachments and save them in the email
            List<IEmailAttachmentInfo> attachments = new List<IEmailAttachmentInfo>();
            foreach (EmailAttachment attachmentDefinition in message.Attachments)
            {

                // Each attachment definition may yield zero or more records, and they are
                // collected in definition order.
                attachments.AddRange(attachmentDefinition.CreateAttachments(context));
            }
            // With compression on, the whole list is replaced by one zip attachment, even when no
            // attachments were produced.
            if (message.CompressAttachments)
                email.Attachments = CompressAttachments(message.CompressedFileName, attachments);
            else
                email.Attachments = attachments;

            return email;
        }

        /// <summary>
        /// Writes each attachment as a part of an in-memory zip package and returns a list holding
        /// that single zip. Spaces in file names become underscores before the part URI is made, so
        /// "Q1 report.pdf" becomes the part "/Q1_report.pdf".
        /// </summary>
        private IList<IEmailAttachmentInfo> CompressAttachments(string compressedFileName, IList<IEmailAttachmentInfo> attachments)
        {
            MemoryStream OutputStream = new MemoryStream();
            ZipPackage package = (ZipPackage)Package.Open(OutputStream, FileMode.OpenOrCreate);

            foreach (IEmailAttachmentInfo attachmentDefinition in attachments)
            {
                Uri partUri = PackUriHelper.CreatePartUri(new Uri(attachmentDefinition.FileName.Replace(" ", "_"), UriKind.RelativeOrAbsolute));
                PackagePart packagePart = package.CreatePart(partUri, "text/xml", CompressionOption.Normal);

                using (MemoryStream stream = new MemoryStream(attachmentDefinition.Content))
                {
                    using (Stream stream2 = packagePart.GetStream())
                    {
                        CopyStream(stream, stream2);
                    }
                }
            }

            package.Close();

            // Closing the package above wrote out the zip directory, so the stream now holds a
            // complete archive. The name gets ".zip" appended, so "Reports" gives "Reports.zip".
            var attachment = new EmailAttachmentInfo();
            attachment.Content = OutputStream.ToArray();
            attachment.ContentLength = OutputStream.ToArray().Length;
            attachment.ContentType = "application/zip";
            attachment.FileName = compressedFileName + ".zip";
            return new List<IEmailAttachmentInfo> { attachment };
        }

        /// <summary>
        /// Reads the stream to its end in 16 KB chunks and returns the gathered bytes.
        /// </summary>
        byte[] ReadStreamToBytes(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The buffer is sized to the input's full length, so a 5000-byte input is usually copied
        /// in one read. An empty input gives a zero-length buffer, and the loop does not run.
        /// </summary>
        private static void CopyStream(Stream inputStream, Stream outputStream)
        {
            long oLength = inputStream.Length;
            long bufferSize = inputStream.Length < oLength ? inputStream.Length : oLength;
            byte[] buffer = new byte[bufferSize];

            int bytesRead = 0;
            long totalBytesWritten = 0;
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, bytesRead);
                totalBytesWritten += bufferSize;
            }

            if (outputStream.CanSeek && outputStream.CanWrite)
                outputStream.SetLength(totalBytesWritten);
        }

        /// <summary>
        /// Evaluates each address expression, accepting either a single string or a sequence of
        /// strings. Any other result, null included, throws InvalidOperationException. Blank or
        /// whitespace entries are skipped, so a result of {"a@x", " "} adds only "a@x".
        /// </summary>
        private static EmailAddressViewList InvokeAddressExpression(
            EmailAddressCollection addresses, EmailMessageContext context)
        {
            EmailAddressViewList retVal = new EmailAddressViewList();

            foreach (EmailAddress ea in addresses)
            {
                // Evaluate and check the given Email value (immediate = true).
                object email = ea.Email.Invoke(immediate: true, parameters: context.ExpressionParameters);

                if (!(email is IEnumerable<string>) && !(email is string))
                    throw new InvalidOperationException(Resources.Rs.ExEmailAddressInvalid);

                // Get the email addresses as list
                string[] emails = (email as IEnumerable<string>)?.ToArray() ?? new string[] { email as string };
                // Add the list of email address to the resulting list.
                retVal.AddRange(emails.Where(m => !String.IsNullOrWhiteSpace(m)));

            }

            return retVal;

        }

        /// <summary>
        /// Header names become dictionary keys, so two headers with the same name make Add throw
        /// ArgumentException, and a null name also throws.
        /// </summary>
        private static IDictionary<string, string> InvokeHeadersExpression(
            EmailHeaderCollection headers, EmailMessageContext context)
        {
            Dictionary<string, string> messageHeaders = new Dictionary<string, string>();

            foreach (var header in headers)
                messageHeaders.Add(header.Name, InvokeExpression<string>(header.Value, context));

            return messageHeaders;
        }

        /// <summary>
        /// Every expression evaluated through this helper runs in immediate mode with the context's
        /// parameters and asks for a result of type T.
        /// </summary>
        private static T InvokeExpression<T>(SqExpression expression, EmailMessageContext context)
        {
            return expression.Invoke<T>(
                immediate: true, parameters: context.ExpressionParameters);
        }

        /// <summary>
        /// Replaces each embedded base64 image with a content-id reference and records the decoded
        /// image as a linked resource in the list it was given.
        /// </summary>
        private class EmailAttachmentInfoBase64ImageExportTransformation : Base64ImageExportTransformation
        {
            internal EmailAttachmentInfoBase64ImageExportTransformation(IList<IEmailAttachmentInfo> linkedResources)
            {
                LinkedResources = linkedResources;
            }

            public IList<IEmailAttachmentInfo> LinkedResources { get; }

            /// <summary>
            /// Each data URI gets a new Guid, whose 32-digit "N" form serves as both the file name
            /// and the cid, so the image source becomes "cid:" followed by those digits. Invalid
            /// base64 makes FromBase64String throw FormatException.
            /// </summary>
            protected override string ApplyCore(DataUri dataUri, HtmlTransformationContext context)
            {
                EmailAttachmentInfo emailAttachment = new EmailAttachmentInfo
                {
                    Content = Convert.FromBase64String(dataUri.Data),
                    ContentType = dataUri.MediaType,
                };

                emailAttachment.Id = Guid.NewGuid();
                emailAttachment.ContentLength = emailAttachment.Content.Length;
                emailAttachment.FileName = emailAttachment.Id.ToString("N");

                LinkedResources.Add(emailAttachment);

                return "cid:" + emailAttachment.Id.ToString("N");
            }
        }

        private class EmailAttachmentInfo : IEmailAttachmentInfo
        {
            public Guid Id { get; set; }

            public string FileName { get; set; }

            public string ContentType { get; set; }

            public int ContentLength { get; set; }

            public byte[] Content { get; set; }
        }
    }
}
