/*
 * Lists the stored message's attachments as light entries that carry only the id, the file name
 * and the data-context factory. Each entry loads its own content type, length and bytes the first
 * time EnsureAttachmentContent runs. That method opens a new data context and finds the attachment
 * row again by id. Double-checked locking makes concurrent first reads load the content only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Net.Email
{
    using Data;
    using Linq;

    /// <summary>
    /// The stored e-mail's attachments: listed by name when the instance is read, their content
    /// loaded from the store the first time it is asked for.
    /// </summary>
    internal sealed partial class EmailInstanceStore
    {
        private IList<IEmailAttachmentInfo> GetAttachments()
        {
            var attachments = new List<IEmailAttachmentInfo>();

            using (DataContext container = dataContextFactory.Invoke())
            {
                foreach (IDataRow row in container.GetDataQuery("EmailMessageAttachments"))
                {
                    AttachmentEntity attachment = row.Field<AttachmentEntity>("Attachment");
                    // Rows without an Attachment value are skipped, so the list can be shorter
                    // than the number of rows.
                    if (attachment == null)
                        continue;

                    // The entry keeps the factory rather than this context, because the context is
                    // disposed when the using block ends and the content is read later through a
                    // new one.
                    attachments.Add(new PersistedEmailAttachmentInfo
                    {
                        Id = attachment.Id,
                        FileName = attachment.FileName,
                        DataContextFactory = dataContextFactory
                    });
                }
            }
            return attachments;
        }

        private partial class PersistedEmailAttachmentInfo
        {
            private void EnsureAttachmentContent()
            {
                if (isContentInitialized)
                    return;

                lock (contentInitializerLock)
                {
                    // A thread that waited on the lock while another loaded the content returns
                    // here without querying again.
                    if (isContentInitialized)
                        return;

                    using (DataContext container = DataContextFactory.Invoke())
                    {
                        AttachmentEntity attachment = container.GetDataQuery("EmailMessageAttachments")
                            .Select(row => row.Field<AttachmentEntity>("Attachment"))
                            .FirstOrDefault(a => a != null && a.Id == Id);

                        if (attachment != null)
                        {
                            contentType = attachment.ContentType;
                            contentLength = attachment.ContentLength;
                            content = attachment.Content;
                        }
                    }
                    // Set even when no row matched, so a missing attachment is looked up once and
                    // its fields keep their defaults.
                    isContentInitialized = true;
                }
            }
        }
    }
}
