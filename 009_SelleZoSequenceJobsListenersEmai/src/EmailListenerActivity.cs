/*
 * Turns each email message handed to a job listener into rows of the activity's own entity data
 * model: one message row plus one row per attachment or embedded resource, saved in a single
 * transaction. Execute works by the instance status. It moves Created to Pending on the first call
 * and stores one message on each later call. The message handler, view, persistence managers and
 * data sources come from companion classes built around this activity. The data model is read from
 * two schema resources embedded in this assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel;
using SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources;
using SelleZo.Sequence.Jobs.Listeners.Email.ObjectModel;
using SelleZo.Sequence.Linq;
// The core's internals are visible to this assembly (for TypeUtil), so this assembly's Rs attributes
// are named apart from the core's of the same names.
using RsCategoryAttribute = SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel.RsCategoryAttribute;
using RsDescriptionAttribute = SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel.RsDescriptionAttribute;
using RsDisplayNameAttribute = SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel.RsDisplayNameAttribute;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    // The core's internals are visible to this assembly (for TypeUtil), so the core's own Rs would
    // be found first: this assembly's Rs is named here.
    using Rs = SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources.Rs;

    /// <summary>
    /// The designer is named by an assembly-qualified string, so this assembly needs no build-time
    /// reference to the design assembly.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{D96B3859-FA38-47C0-9A81-4EC1AB86090E}", "Listener", false)]
    [ActivityImage("EmailListenerActivity.png")]
    [RsDisplayName("CmEmailListenerActivityDisplayName")]
    [RsCategory("CmIntegrationSection")]
    [Designer("SelleZo.Sequence.Jobs.Listeners.Email.Design.Web.UI.Activities.EmailListenerActivityDesigner, SelleZo.Sequence.Jobs.Listeners.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [RsDescription("CmEmailListenerActivityDescription")]
    [ToolboxBitmap(typeof(EmailListenerActivity), "Toolbox.Bitmaps.EmailListenerActivity.png")]
    public sealed class EmailListenerActivity : JobListenerActivity, IEntityBoundActivity
    {
        public EmailListenerActivity()
        {
        }

        /// <summary>
        /// No database data source is exposed, because the activity keeps its data in its entity
        /// data model. Browsable(false) hides the property from property grids, and
        /// IgnoreValidation marks it to be skipped by validation.
        /// </summary>
        [Browsable(false)]
        [IgnoreValidation]
        public override DbDataSourceDefinition DataSource
        {
            get { return null; }
        }

        /// <summary>
        /// The cast throws InvalidCastException if DataModel is not an EntityDataModel, so
        /// CreateDataModel must keep returning one.
        /// </summary>
        EntityDataModel IEntityBoundActivity.DataModel
        {
            get { return (EntityDataModel)DataModel; }
        }

        protected sealed override DbDataSourceDefinition CreateDataSource()
        {
            return null;
        }

        /// <summary>
        /// Reads the model from the .tsqdml and .tsqeml schema resources embedded in this assembly.
        /// It passes the activity's Id plus three Guids generated anew on every call.
        /// </summary>
        protected override DataModel CreateDataModel()
        {
            return ActivityEntityDataModel.CreateFromManifestResourceSchema(Assembly.GetExecutingAssembly(),
                "SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources.EmailListenerDataModel.tsqdml",
                "SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources.EmailListenerDataModel.tsqeml",
                Guid.NewGuid(), Id, Guid.NewGuid(), Guid.NewGuid());
        }

        /// <summary>
        /// Persistence managers come from the helper, which builds them with default entity data
        /// model persistence options.
        /// </summary>
        protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            var helper = new EmailListenerActivityHelper(this);
            return helper.GetPersistenceManagers();
        }

        /// <summary>
        /// The helper itself is returned as the sequence of data source definitions, since
        /// EntityBoundActivityHelper enumerates them.
        /// </summary>
        protected internal override IEnumerable<DbDataSourceDefinition> EnumerateDataSources()
        {
            return new EmailListenerActivityHelper(this);
        }

        /// <summary>
        /// Created only moves to Pending; the message is stored on a later call in Pending,
        /// WaitingForInput or WaitingForReset, and Completed or Aborted do nothing.
        /// </summary>
        protected internal override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance activityInstance = ctx.CurrentInstance;

            switch (activityInstance.Status)
            {
                case ActivityInstanceStatus.Created:
                    {
                        activityInstance.SetStatus(ActivityInstanceStatus.Pending);
                        break;
                    }
                case ActivityInstanceStatus.Pending:
                case ActivityInstanceStatus.WaitingForInput:
                case ActivityInstanceStatus.WaitingForReset:
                    {
                        try
                        {
                            // The input must be a JobListenerActivityMessage. Any other type
                            // throws InvalidCastException here, and the catch below handles it
                            // like any other failure.
                            MailMessage email = ((JobListenerActivityMessage)ctx.InputData).GetBody<MailMessage>();

                            // A message whose body is null is raised as an error rather than
                            // stored as an empty row.
                            if (email == null)
                            {
                                throw new InvalidOperationException("No input data was found for the current EmailListenerActivity instance");
                            }

                            // The manager and the context are both disposed when the block ends,
                            // whether the save succeeds or throws.
                            using (EmailListenerActivityDataContextManager manager = new EmailListenerActivityDataContextManager(DataModel, activityInstance))
                            using (DataContext context = manager.GetDataContext())
                            {
                                const string emailTableKey = "EmailMessages";
                                const string attachmentTableKey = "EmailMessageAttachments";
                                IDataTable emailMessages = context.GetDataTable(emailTableKey);
                                IDataTable attachments = context.GetDataTable(attachmentTableKey);

                                // emailCount stays 1 because each call stores exactly one message.
                                // Both counts feed only the trace output below.
                                int attachmentCount = 0;
                                int emailCount = 1;

                                // Address lists, headers and the InReplyTo list are each
                                // serialized to a single value before storage, and Priority is
                                // stored as its integer value.
                                IDataRow row = emailMessages.CreateRow();
                                row.SetField("MessageId", email.MessageId);
                                row.SetField("EnvelopeId", email.EnvelopeId);
                                row.SetField("Subject", email.Subject);
                                row.SetField("BodyHtml", email.BodyHtml);
                                row.SetField("BodyText", email.BodyText);
                                row.SetField("To", MailMessage.GetSerializedMailAddressCollection(email.To));
                                row.SetField("CC", MailMessage.GetSerializedMailAddressCollection(email.CC));
                                row.SetField("Bcc", MailMessage.GetSerializedMailAddressCollection(email.Bcc));
                                row.SetField("From", MailMessage.GetSerializedMailAddressCollection(email.From));
                                row.SetField("ReplyTo", MailMessage.GetSerializedMailAddressCollection(email.ReplyTo));
                                row.SetField("Sender", MailMessage.GetSerializedMailAddress(email.Sender));
                                row.SetField("Date", email.Date);
                                row.SetField("Headers", MailMessage.GetSerializedMailHeaderCollection(email.Headers));
                                row.SetField("Priority", (int)email.Priority);
                                row.SetField("ReceivedDate", email.ReceivedDate);
                                row.SetField("InReplyTo", MailMessage.GetSerializedStringCollection(email.InReplyTo));

                                // The raw message content goes into the message row as an
                                // attachment entity with a new Id, but only when present.
                                // Otherwise the MessageContent field is left unset.
                                if (email.MessageContent != null)
                                {
                                    AttachmentEntity messageContent = new AttachmentEntity();
                                    messageContent.Id = Guid.NewGuid();
                                    messageContent.FileName = email.MessageContent.FileName;
                                    messageContent.ContentType = email.MessageContent.ContentType;
                                    messageContent.Content = email.MessageContent.Content;
                                    messageContent.ContentLength = email.MessageContent.ContentLength;

                                    row.SetField("MessageContent", messageContent);
                                }

                                emailMessages.InsertOnSubmit(row);

                                // Union merges attachments and embedded resources and drops items
                                // that compare equal, so an item found in both lists is stored
                                // once. For example, 2 attachments and 1 distinct resource give 3
                                // attachment rows and an attachmentCount of 3.
                                var emailAttachments = email.Attachments.Union(email.Resources);

                                foreach (Attachment attachment in emailAttachments)
                                {
                                    AttachmentEntity entity = new AttachmentEntity();
                                    entity.Id = Guid.NewGuid();
                                    entity.FileName = attachment.FileName;
                                    entity.ContentType = attachment.ContentType;
                                    entity.Content = attachment.Content;
                                    entity.ContentLength = attachment.ContentLength;

                                    // The row variable is reused here. Each attachment row links
                                    // back to its message only through MessageId, and each stored
                                    // entity gets a new Id.
                                    row = attachments.CreateRow();
                                    row.SetField("MessageId", email.MessageId);
                                    row.SetField("AttachmentType", (byte)attachment.AttachmentType);
                                    row.SetField("AttachmentContentId", attachment.ContentId);
                                    row.SetField("AttachmentContentLocation", attachment.ContentLocation);
                                    row.SetField("Attachment", entity);

                                    attachments.InsertOnSubmit(row);
                                    attachmentCount++;
                                }

                                // Nothing is written until SubmitChanges. The scope joins any
                                // ambient transaction or starts one with a 180-second timeout. If
                                // SubmitChanges throws, Complete is skipped and the inserts roll
                                // back.
                                using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, TimeSpan.FromSeconds(180)))
                                {
                                    context.SubmitChanges();

                                    scope.Complete();
                                }

                                // Only the first stored message moves Pending to WaitingForInput.
                                // WaitingForInput and WaitingForReset keep their status across
                                // later messages.
                                if (activityInstance.Status == ActivityInstanceStatus.Pending)
                                {
                                    activityInstance.SetStatus(ActivityInstanceStatus.WaitingForInput);
                                }

                                // Checking ShouldTraceInformation first skips the resource lookups
                                // and trace calls when information tracing is off.
                                if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                                {
                                    DiagnosticUtility.Runtime.TraceInformation(Rs.TraceDataInsertInformation, emailCount, emailTableKey);
                                    DiagnosticUtility.Runtime.TraceInformation(Rs.TraceDataInsertInformation, attachmentCount, attachmentTableKey);
                                }
                            }
                        }
                        catch (Exception error)
                        {
                            // The instance is marked modified before the exception is rethrown, so
                            // a failed message still leaves the instance flagged as changed.
                            activityInstance.SetModified();
                            throw error;
                        }

                        break;
                    }
                // Finished instances ignore further messages without error.
                case ActivityInstanceStatus.Completed:
                case ActivityInstanceStatus.Aborted:
                    {
                        break;
                    }
            }
        }

        public override ActivityView GetView()
        {
            return new EmailListenerActivityView(this);
        }

        /// <summary>
        /// The handler adds the duplicate-detection step when the settings ask for it.
        /// </summary>
        protected override JobListenerActivityMessageHandler GetMessageHandler(JobListenerActivityMessageHandlerSettings settings)
        {
            return new EmailListenerActivityMessageHandler(this, settings);
        }

        #region IEntityBoundActivity Members

        /// <summary>
        /// The explicit implementation gives the interface the activity's own Id.
        /// </summary>
        Guid IEntityBoundActivity.Id
        {
            get { return Id; }
        }
        #endregion
    }
}
