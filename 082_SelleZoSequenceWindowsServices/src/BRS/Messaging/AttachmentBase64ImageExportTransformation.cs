/*
 * Turns one embedded base64 data-URI image into an inline mail attachment and returns a cid:
 * reference to put in its place. Each generated attachment is appended to the list passed to the
 * constructor, so the caller must add that list to the outgoing message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using SelleZo.Sequence.Html.Transformations;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public class AttachmentBase64ImageExportTransformation : Base64ImageExportTransformation
    {
        internal AttachmentBase64ImageExportTransformation(IList<Attachment> linkedResources)
        {
            this.LinkedResources = linkedResources;
        }

        public IList<Attachment> LinkedResources { get; }

        protected override string ApplyCore(DataUri dataUri, HtmlTransformationContext context)
        {
            // Throws FormatException if the data-URI payload is not valid base64.
            var imageBytes = Convert.FromBase64String(dataUri.Data);
            // The "N" format gives 32 hex digits without hyphens. The same value is used as
            // content id, attachment name and file name, so the HTML reference and the part always
            // match.
            var contentId = Guid.NewGuid().ToString("N");

            // The MemoryStream is handed to the Attachment, and disposing the attachment closes
            // it. Whoever holds LinkedResources is responsible for that disposal.
            var detachedResource = new Attachment(new MemoryStream(imageBytes), contentId, dataUri.MediaType);
            detachedResource.ContentId = contentId;
            // The creation, modification and read dates all share this single UtcNow value.
            detachedResource.ContentDisposition.CreationDate = DateTime.UtcNow;
            detachedResource.ContentDisposition.ModificationDate = detachedResource.ContentDisposition.CreationDate;
            detachedResource.ContentDisposition.ReadDate = detachedResource.ContentDisposition.CreationDate;
            detachedResource.ContentDisposition.Inline = true;
            detachedResource.ContentDisposition.FileName = contentId;
            detachedResource.ContentDisposition.DispositionType = System.Net.Mime.DispositionTypeNames.Inline;

            LinkedResources.Add(detachedResource);

            // For example, id "3f2a…" becomes "cid:3f2a…", which mail clients resolve against the
            // part whose ContentId matches.
            return string.Format("cid:{0}", contentId);
        }
    }
}
