/*
 * Fills the view's email field on demand from the activity instance's stored data. The first row
 * of the EmailMessages table becomes a MailMessage: address, header and reply lists are parsed
 * from their stored strings, and attachments and linked resources are fetched through an
 * attachment provider. Nothing happens once email is set, when there is no owner instance, or when
 * the table has no row.
 */
using System;
using System.Linq;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    /// <summary>
    /// The loading half of the view: the message
    /// the activity instance stored, read back from its data model with its attachments.
    /// </summary>
    public partial class EmailListenerActivityView
    {
        private void EnsureEmail()
        {
            // Without an owner there is no instance to read, and email stays null so that a later
            // call can try again.
            if (email != null || Owner == null)
            {
                return;
            }

            var activity = (EmailListenerActivity)Activity;
            // The manager and the context are both disposed when the block ends, after the message
            // and its attachment lists are built.
            using (var manager = new EmailListenerActivityDataContextManager(activity.DataModel, Owner))
            using (DataContext context = manager.GetDataContext())
            {
                // Only the first row is read; any further rows are ignored.
                IDataRow row = context.GetDataTable("EmailMessages").FirstOrDefault();
                if (row == null)
                {
                    // An empty table leaves email null, so the next call queries again.
                    return;
                }

                string messageId = row.Field<string>("MessageId");
                // Keyed by engine, data model, owner id and the stored message id, so it fetches
                // this message's attachments.
                var attachments = new EmailListenerActivityAttachmentProvider(Owner.WorkflowInstance.Engine, activity.DataModel, Owner.Id, messageId);
                // Arguments follow the constructor's order. Sender is the first address parsed
                // from its string, or null when there is none. ReceivedDate is read as nullable,
                // while Date is not, and the stored int Priority is cast to MailPriority.
                email = new MailMessage(
                    messageId,
                    row.Field<string>("EnvelopeId"),
                    MailMessage.GetMailAddressCollection(row.Field<string>("To")),
                    MailMessage.GetMailAddressCollection(row.Field<string>("ReplyTo")),
                    MailMessage.GetMailAddressCollection(row.Field<string>("Bcc")),
                    MailMessage.GetMailAddressCollection(row.Field<string>("CC")),
                    MailMessage.GetMailAddressCollection(row.Field<string>("From")),
                    MailMessage.GetMailAddressCollection(row.Field<string>("Sender")).FirstOrDefault(),
                    row.Field<string>("Subject"),
                    row.Field<string>("BodyHtml"),
                    row.Field<string>("BodyText"),
                    row.Field<DateTime>("Date"),
                    MailMessage.GetMailHeaderCollection(row.Field<string>("Headers")),
                    (MailPriority)row.Field<int>("Priority"),
                    row.Field<DateTime?>("ReceivedDate"),
                    MailMessage.GetStringCollection(row.Field<string>("InReplyTo")),
                    attachments.GetAttachments(AttachmentType.Attachment),
                    attachments.GetAttachments(AttachmentType.LinkedResource));
            }
        }
    }
}
