/*
 * Maps messaging operations onto stored procedures: sending, reading and closing messages, storing
 * their attachments, picking recipients, and keeping task reminders. Most public methods build a
 * stored-procedure command through Provider, bind their arguments as typed parameters, and then do
 * one of three things: execute it, copy a returned scalar back into the caller's object, or turn
 * reader rows into metadata objects. GetMessageInstanceMetadata and
 * GetMessageAttachmentInstanceMetadata are shared row mappers used by the read methods. Message
 * headers go to the database as an XML string and come back as a dictionary of strings. Recipients
 * and task reminders can also be saved as breadcrumbs, keyed by activity instance, and later
 * rebuilt into result objects.
 */
namespace SelleZo.Sequence.Data.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    using Messaging;
    using Activities;
    using Data.Utility;

    /// <summary>
    /// The class declares no fields, so an instance carries no state between calls. Each method
    /// creates its own command and finishes its database work before returning, including closing
    /// any reader it opened.
    /// </summary>
    internal sealed class SqlMessagingDataProvider : MessagingDataProvider
    {
        /// <summary>
        /// Returns the message row for the id, mapped by GetMessageInstanceMetadata, or null when
        /// the procedure yields no row. If several rows come back, only the first is read.
        /// </summary>
        public override MessageInstanceMetadata GetMessageInstance(long messageInstanceId)
        {
            IDataReader dr = null;
            MessageInstanceMetadata messageInstance = null;

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetMessageInstance");

            command.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);

            // The reader is closed in finally, so it is released even when mapping throws, for
            // example on an unknown culture name or an unparsable key value.
            try
            {
                dr = Provider.ExecuteReader(command);

                if (dr.Read())
                {
                    messageInstance = GetMessageInstanceMetadata(dr);
                }
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }

            return messageInstance;
        }

        public override Messaging.MessageInstance AddMessageInstance(ActivityInstance activityInstance)
        {
            if (!(activityInstance.Activity is IMessageActivity))
            {
                throw new InvalidCastException();
            }

            return null;
        }

        /// <summary>
        /// Only the id and the new flag are sent and nothing is read back, so a caller's in-memory
        /// metadata keeps its old IsRead value until it is reloaded.
        /// </summary>
        public override void UpdateReadStatus(long messageInstanceId, bool isRead)
        {
            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_UpdateReadStatus");

            command.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);
            command.AddInParameter("@readStatus", DbType.Boolean, isRead);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Unlike FetchTaskInstance and ReturnTaskInstance, the timestamp comes from the caller
        /// rather than the local clock, so the caller decides which clock and time zone
        /// completionDate reflects.
        /// </summary>
        public override void CloseMessageInstance(long messageInstanceId, DateTime completionDate)
        {
            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_CloseMessageInstance");

            command.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);
            command.AddInParameter("@completionDate", DbType.DateTime, completionDate);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Counterpart to CloseMessageInstance: it takes no date, and nothing is read back.
        /// </summary>
        public override void OpenMessageInstance(long messageInstanceId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_OpenMessageInstance");

            command.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Returns every user row the procedure yields for the department, in row order, as a list
        /// that can be enumerated more than once. An empty result gives an empty list, not null.
        /// </summary>
        public override IEnumerable<RecipientCreationResult> CreateDepartmentRecipient(int departmentId, byte escalationLevel, int organizationRoleId, bool loadBalancing)
        {
            IDataReader dr = null;
            List<RecipientCreationResult> recipients = new List<RecipientCreationResult>();

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetDepartmentRecipient");
            command.AddInParameter("@orgId", DbType.Int32, departmentId);
            command.AddInParameter("@escalationLevel", DbType.Int32, escalationLevel);
            command.AddInParameter("@organizationRole", DbType.Int32, organizationRoleId);
            command.AddInParameter("@queueType", DbType.Byte, (int)QueueType.None);
            command.AddInParameter("@loadBalancing", DbType.Boolean, loadBalancing);

            // For each row, a null fldTimeZoneId falls back to this machine's local zone. A
            // non-null id the system does not know makes FindSystemTimeZoneById throw
            // TimeZoneNotFoundException, which aborts the whole call and discards any rows already
            // read.
            using (dr = Provider.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    // Department recipients carry no email and an empty behavior type. The
                    // escalation level is fixed to NotSet and the following argument to 0,
                    // whatever escalationLevel was sent to the procedure.
                    RecipientCreationResult result = new RecipientCreationResult(
                        dr.Get<int>("fldUserId"),
                        string.Empty,
                        Guid.Empty,
                        dr.Get<int>("fldOrgId"),
                        Obs.EscalationLevel.NotSet,
                        0,
                        dr.Get<Guid>("fldCalendarId"),
                        dr.Get<string>("fldTimeZoneId") == null ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(dr.Get<string>("fldTimeZoneId")));
                    // The using block disposes the reader after the last row, so the whole result
                    // is buffered into recipients before it is returned.
                    recipients.Add(result);
                }
            }

            return recipients;
        }

        /// <summary>
        /// Builds results the same way as CreateDepartmentRecipient, with a NotSet level, 0, an
        /// empty email and an empty behavior type. It sends no queue type or load-balancing flag.
        /// </summary>
        [Obsolete]
        public override IEnumerable<RecipientCreationResult> CreateObsRoleRecipient(ObsRoleRecipient recipient)
        {
            IDataReader dr = null;
            List<RecipientCreationResult> recipients = new List<RecipientCreationResult>();

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetObsRoleRecipient");
            // The recipient's own internal role id goes in @recipientOrganizationRole; it is a
            // different property from OrganizationRoleIdInternal, which is sent as
            // @organizationRole.
            command.AddInParameter("@recipientOrganizationRole", DbType.Int32, recipient.RecipientOrganizationRoleIdInternal);
            // The recipient's ObsRecipient values are passed as the escalation level and
            // organization role.
            command.AddInParameter("@escalationLevel", DbType.Int32, recipient.EscalationLevel);
            command.AddInParameter("@organizationRole", DbType.Int32, recipient.OrganizationRoleIdInternal);

            using (dr = Provider.ExecuteReader(command))
            {
                // Time zones follow the same rule as department recipients: a null id means the
                // local zone, and an unknown id throws and ends the call.
                while (dr.Read())
                {
                    RecipientCreationResult result = new RecipientCreationResult(
                        dr.Get<int>("fldUserId"),
                        string.Empty,
                        Guid.Empty,
                        dr.Get<int>("fldOrgId"),
                        Obs.EscalationLevel.NotSet,
                        0,
                        dr.Get<Guid>("fldCalendarId"),
                        dr.Get<string>("fldTimeZoneId") == null ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(dr.Get<string>("fldTimeZoneId")));
                    recipients.Add(result);
                }
            }

            return recipients;
        }

        /// <summary>
        /// Inserts one message row built from the fields of data, then writes the new id back into
        /// the same object. The caller should keep using the instance it passed in.
        /// </summary>
        public override void CreateMessageInstance(MessageInstanceMetadata data)
        {
            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_AddMessageInstance");

            command.AddInParameter("@toId", DbType.Int32, data.ToId);
            command.AddInParameter("@activityInstanceId", DbType.Int64, data.ActivityInstanceId);
            command.AddInParameter("@workflowInstanceId", DbType.Int64, data.WorkflowInstanceId);
            command.AddInParameter("@messageType", DbType.Byte, data.MessageType);
            command.AddInParameter("@importanceId", DbType.Int32, data.Importance);
            command.AddInParameter("@creationDate", DbType.DateTime, data.CreatedAt);
            command.AddInParameter("@subject", DbType.String, data.Subject);
            command.AddInParameter("@body", DbType.String, data.Body);
            command.AddInParameter("@fromId", DbType.Int32, data.FromId);
            command.AddInParameter("@formLink", DbType.String, data.FormLink);
            command.AddInParameter("@duedate", DbType.DateTime, data.DueDate);
            command.AddInParameter("@messageMode", DbType.Byte, (byte)data.MessageMode);
            command.AddInParameter("@email", DbType.String, data.Email);
            command.AddInParameter("@hyperlink", DbType.String, data.Hyperlink);
            command.AddInParameter("@orgId", DbType.Int32, data.OrganizationId);
            command.AddInParameter("@messageBehaviorType", DbType.Guid, data.MessageBehaviorType);
            command.AddInParameter("@hasReminder", DbType.Boolean, data.HasReminder);
            command.AddInParameter("@remindBefore", DbType.Int32, data.RemindBefore);
            command.AddInParameter("@autoFetch", DbType.Boolean, data.AutoFetch);
            command.AddInParameter("@format", DbType.Byte, (byte)data.Format);
            command.AddInParameter("@hasAttachments", DbType.Int32, data.HasAttachments);
            command.AddInParameter("@attachmentGroupId", DbType.Guid, data.AttachmentGroupId);
            command.AddInParameter("@customType", DbType.Guid, data.CustomType);
            // Only the culture name is stored, and GetMessageInstanceMetadata builds a new
            // CultureInfo from that name. A null Culture throws before anything is sent.
            command.AddInParameter("@culture", DbType.String, data.Culture.Name);
            command.AddInParameter("@createdBy", DbType.Int32, data.CreatedById);
            command.AddInParameter("@createdByOriginalId", DbType.Int32, data.CreatedByOriginalId);
            command.AddInParameter("@source", DbType.Int32, (int)data.Source);
            command.AddInParameter("@messageTemplateName", DbType.String, data.MessageTemplateName);

            // When Headers is null, no @headers parameter is added at all. An empty dictionary
            // still sends an empty headers element.
            if (data.Headers != null)
            {
                // The shape is
                // <headers><header><key>k</key><value>v</value></header>…</headers>. For example,
                // {"Lang": 5} becomes one header whose value text is "5".
                var headers = new XElement(
                    "headers",
                    data.Headers
                    .Select(h => new XElement(
                                "header",
                                new XElement("key", h.Key),
                                new XElement("value", h.Value))));

                command.AddInParameter("@headers", DbType.Xml, headers.ToString());
            }

            // ExecuteScalar returns the first column of the first row, here the new id. The cast
            // to long needs that value to arrive as a 64-bit integer; any other boxed numeric type
            // makes the unboxing throw InvalidCastException.
            object result = Provider.ExecuteScalar(command);

            if (result != null && !DBNull.Value.Equals(result))
            {
                data.Id = (long)result;

                // These three values are set locally to describe a just-created message, unsent,
                // unread and never retried, instead of being read back with a second query.
                data.SendStatus = SendStatus.NotSent;
                data.IsRead = false;
                data.SendRetries = 0;
            }
            else
            {
                // A null or DBNull scalar means no id came back. That case surfaces as a
                // NullReferenceException and leaves data.Id unchanged.
                throw new NullReferenceException();
            }
        }

        /// <summary>
        /// Stores one attachment together with its bytes. ContentLength is sent exactly as the
        /// caller set it, separately from Content.
        /// </summary>
        public override void CreateMessageAttachmentInstance(MessageAttachmentInstanceMetadata data)
        {
            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_AddMessageAttachmentInstance");

            command.AddInParameter("@attachmentGroupId", DbType.Guid, data.AttachmentGroupId);
            command.AddInParameter("@fileName", DbType.String, data.FileName);
            command.AddInParameter("@contentType", DbType.String, data.ContentType);
            command.AddInParameter("@contentLength", DbType.Int32, data.ContentLength);
            command.AddInParameter("@content", DbType.Binary, data.Content);

            object result = Provider.ExecuteScalar(command);

            if (result != null && !DBNull.Value.Equals(result))
            {
                // The id is a Guid returned as the scalar, so the cast needs the scalar to be a
                // boxed Guid. A missing value throws below and leaves data.Id as it was.
                data.Id = (Guid)result;
            }
            else
            {
                throw new NullReferenceException();
            }
        }


        /// <summary>
        /// Lists every message for one activity instance, each row mapped the same way as in
        /// GetMessageInstance. No rows gives an empty list.
        /// </summary>
        public override IEnumerable<MessageInstanceMetadata> GetMessageInstances(long activityInstanceId)
        {
            IDataReader dr = null;
            var messageInstances = new List<MessageInstanceMetadata>();

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetMessageInstances");

            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);

            using (dr = Provider.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    messageInstances.Add(GetMessageInstanceMetadata(dr));
                }
            }

            return messageInstances;
        }

        /// <summary>
        /// Maps the reader's current row without advancing it, so the caller must call Read first.
        /// It is the shared mapper behind GetMessageInstance and GetMessageInstances.
        /// </summary>
        private MessageInstanceMetadata GetMessageInstanceMetadata(IDataReader dr)
        {
            MessageInstanceMetadata messageInstance = new MessageInstanceMetadata();
            messageInstance.Id = dr.Get<long>("fldId");
            messageInstance.ToId = dr.Get<int>("fldToId");
            // Columns read with GetNullable may hold null: activity and workflow ids, due,
            // completion and update dates, and updater ids. The other columns are read with Get.
            messageInstance.ActivityInstanceId = dr.GetNullable<long>("fldIActId");
            messageInstance.MessageType = dr.Get<MessageType>("fldMessageType");
            messageInstance.Importance = dr.Get<MessageImportance>("fldImportanceId");
            messageInstance.CreatedAt = dr.Get<DateTime>("fldCreationDate");
            messageInstance.Subject = dr.Get<string>("fldSubject");
            messageInstance.Body = dr.Get<string>("fldMessage");
            messageInstance.MessageMode = dr.Get<MessageMode>("fldMessageMode");
            messageInstance.FormLink = dr.Get<string>("fldFormLink");
            messageInstance.Email = dr.Get<string>("fldEmail");
            messageInstance.DueDate = dr.GetNullable<DateTime>("fldDueDate");
            messageInstance.CompletedAt = dr.GetNullable<DateTime>("fldCompletionDate");
            messageInstance.IsRead = dr.Get<bool>("fldReadOrNew");
            messageInstance.FromId = dr.Get<int>("fldEmployeeId");
            messageInstance.Hyperlink = dr.Get<string>("fldHyperlink");
            messageInstance.WorkflowInstanceId = dr.GetNullable<long>("fldIWfId");
            messageInstance.UpdatedAt = dr.GetNullable<DateTime>("fldLastUpdate");
            messageInstance.UpdatedById = dr.GetNullable<int>("fldLastUpdateBy");
            messageInstance.UpdatedByOriginalId = dr.GetNullable<int>("fldUpdatedByOriginalId");
            messageInstance.HasReminder = dr.Get<bool>("fldHasReminder");
            messageInstance.RemindBefore = dr.Get<int>("fldRemindBefore");
            messageInstance.SendStatus = dr.Get<SendStatus>("fldSendStatus");
            messageInstance.MessageBehaviorType = dr.Get<Guid>("fldMessageBehaviorType");
            messageInstance.OrganizationId = dr.Get<int>("fldOrgId");
            messageInstance.Format = dr.Get<MessageFormat>("fldFormat");
            messageInstance.AttachmentGroupId = dr.Get<Guid>("fldAttachmentGroupId");
            messageInstance.HasAttachments = dr.Get<bool>("fldHasAttachments");
            messageInstance.CustomType = dr.Get<Guid>("fldCustomType");
            // new CultureInfo throws CultureNotFoundException for an unknown name, and that
            // exception ends the load for the whole row.
            messageInstance.Culture = new CultureInfo(dr.Get<string>("fldCulture"));
            messageInstance.CreatedById = dr.Get<int>("fldCreatedBy");
            messageInstance.CreatedByOriginalId = dr.Get<int>("fldCreatedByOriginalId");
            messageInstance.Source = dr.Get<MessageSource>("fldSource");
            messageInstance.MessageTemplateName = dr.Get<string>("fldMessageTemplateName");
            // The key is optional: null or empty text leaves KeyValue at whatever a new
            // MessageInstanceMetadata holds. Non-empty text that does not parse stops the load
            // with the exception built by DbThrowUtil, which carries the raw text.
            string keyExtendedValue = dr.Get<string>("fldDataRecExtendedValue");
            if (!string.IsNullOrEmpty(keyExtendedValue))
            {
                DataKey key;
                if (TryParseTaskInstanceKeyValue(keyExtendedValue, out key))
                {
                    messageInstance.KeyValue = key;
                }
                else
                {
                    throw Utility.DbThrowUtil.SqlWfExecutionFailedToParseDataRecValue(keyExtendedValue);
                }
            }

            string headers = dr.Get<string>("fldHeaders");
            // Headers is never null after loading, because missing or empty text gives an empty
            // dictionary.
            if (string.IsNullOrEmpty(headers))
            {
                messageInstance.Headers = new Dictionary<string, object>();
            }
            else
            {
                // Collects every header element at any depth, keyed by the text of its first key
                // child. Values come back as strings, so {"Lang": 5} written by
                // CreateMessageInstance reads back as "Lang" mapped to the string "5". A header
                // without a key or value child makes First throw InvalidOperationException, and
                // two headers with the same key make ToDictionary throw ArgumentException.
                messageInstance.Headers = XElement.Parse(headers)
                    .Descendants()
                        .Where(t => t.Name == "header")
                    .ToDictionary(
                        t => t.Elements("key").First().Value,
                        t => (object)t.Elements("value").First().Value);
            }

            return messageInstance;
        }

        /// <summary>
        /// Attachments are found through the message's attachment group, not its id. The mapper
        /// leaves Content unset; LoadMessageAttachmentInstanceContent fills it, one attachment at a
        /// time, by attachment id.
        /// </summary>
        public override IEnumerable<MessageAttachmentInstanceMetadata> GetMessageAttachmentInstances(Messaging.MessageInstance messageInstance)
        {
            var attachments = new List<MessageAttachmentInstanceMetadata>();
            IDataReader dr = null;

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetMessageAttachmentInstances");
            command.AddInParameter("@attachmentGroupId", DbType.Guid, messageInstance.AttachmentGroupId);

            using (dr = Provider.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    MessageAttachmentInstanceMetadata attachment = GetMessageAttachmentInstanceMetadata(dr);
                    // Message and activity ids are copied from the passed message onto each
                    // attachment, because the mapper reads neither of them from the row.
                    attachment.MessageInstanceId = messageInstance.Id;
                    attachment.ActivityInstanceId = messageInstance.ActivityInstanceId;
                    attachments.Add(attachment);
                }
            }

            return attachments;
        }

        /// <summary>
        /// Reads the current row's id, group, length, content type and file name. Content and the
        /// message and activity ids are left for the caller to fill.
        /// </summary>
        private MessageAttachmentInstanceMetadata GetMessageAttachmentInstanceMetadata(IDataReader dr)
        {
            MessageAttachmentInstanceMetadata attachment = new MessageAttachmentInstanceMetadata();
            attachment.Id = dr.Get<Guid>("fldId");
            attachment.AttachmentGroupId = dr.Get<Guid>("fldAttachmentGroupId");
            attachment.ContentLength = dr.Get<int>("fldContentLength");
            attachment.ContentType = dr.Get<string>("fldContentType");
            attachment.FileName = dr.Get<string>("fldFileName");

            return attachment;
        }

        public override void FetchTaskInstance(long activityInstanceId, long taskInstanceId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_FetchMessageInstance");

            command.AddInParameter("@messageInstanceId", DbType.Int64, taskInstanceId);
            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
            command.AddInParameter("@fetchDate", DbType.DateTime, DateTime.Now);
            command.AddOutParameter("@userFetchId", DbType.Int32);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Mirrors FetchTaskInstance: the same id mapping, with the return time taken from the
        /// local clock at the moment of the call.
        /// </summary>
        public override void ReturnTaskInstance(long activityInstanceId, long taskInstanceId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_ReturnMessageInstance");

            command.AddInParameter("@messageInstanceId", DbType.Int64, taskInstanceId);
            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
            command.AddInParameter("@returnDate", DbType.DateTime, DateTime.Now);
            command.AddOutParameter("@completedAt", DbType.DateTime);

            Provider.ExecuteNonQuery(command);
        }

        public override void UpdateReturnedTaskInstances(long taskInstanceId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_UpdateReturnedMessageInstances");
            command.AddInParameter("@messageInstanceId", DbType.Int64, taskInstanceId);
            Provider.ExecuteNonQuery(command);
        }

        public override void UpdateTaskInstance(MessageInstanceMetadata metadata)
        {
            string keyValue = null, keyExtendedValue = null;

            ConstructTaskInstanceKeyValue(metadata.KeyValue, out keyValue, out keyExtendedValue);

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_UpdateTaskInstance");

            command.AddInParameter("@Id", DbType.Int64, metadata.Id);
            command.AddInParameter("@keyValue", DbType.String, keyValue);
            command.AddInParameter("@keyExtendedValue", DbType.String, keyExtendedValue);
            command.AddInParameter("@updatedAt", DbType.DateTime, metadata.UpdatedAt);
            command.AddInParameter("@updatedById", DbType.Int32, metadata.UpdatedById);
            command.AddInParameter("@updatedByOriginalId", DbType.Int32, metadata.UpdatedByOriginalId);
            command.AddInParameter("@completedAt", DbType.DateTime, metadata.CompletedAt);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Turns stored key text into a DataKey. Null or empty text, or any exception from
        /// DataKey.FromXml, returns false with key left null, so the caller decides how to report
        /// the failure.
        /// </summary>
        private static bool TryParseTaskInstanceKeyValue(string keyExtendedValue, out DataKey key)
        {
            key = null;

            if (string.IsNullOrEmpty(keyExtendedValue))
            {
                return false;
            }

            try
            {
                key = DataKey.FromXml(keyExtendedValue);
                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Sends the candidate ids as XML text and returns the single id the procedure picks. Null
        /// or DBNull gives null, meaning no recipient was chosen. Unboxing to int? needs the scalar
        /// to be a boxed Int32.
        /// </summary>
        public override int? CalculateLoadBalancingRecipient(XDocument recipientIds)
        {
            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_CalculateLoadBalancingRecipient");

            command.AddInParameter("@recipientIds", DbType.Xml, recipientIds.ToString());

            object result = Provider.ExecuteScalar(command);
            if (result != null && !DBNull.Value.Equals(result))
            {
                return (int?)result;
            }

            return null;
        }

        /// <summary>
        /// Fills Content for an attachment identified by data.Id. When no content comes back, it
        /// throws NullReferenceException and leaves Content unchanged.
        /// </summary>
        public override void LoadMessageAttachmentInstanceContent(MessageAttachmentInstanceMetadata data)
        {
            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetMessageAttachmentInstanceContent");
            command.AddInParameter("@attachmentInstanceId", DbType.Guid, data.Id);

            object result = Provider.ExecuteScalar(command);

            if (result != null && !DBNull.Value.Equals(result))
            {
                data.Content = (byte[])result;
            }
            else
            {
                throw new NullReferenceException();
            }
        }
        #region Message Close
        /// <summary>
        /// Records the recall with the recaller's own subject and body and the date the caller
        /// supplies. Nothing is read back.
        /// </summary>
        public override void RecallMessageInstance(long messageInstanceId, int recallerId, string recallSubject, string recallBody, DateTime recallDate)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_RecallMessageInstance");

            command.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);
            command.AddInParameter("@recallerId", DbType.Int32, recallerId);
            command.AddInParameter("@recallSubject", DbType.String, recallSubject);
            command.AddInParameter("@recallBody", DbType.String, recallBody);
            command.AddInParameter("@recallDate", DbType.DateTime, recallDate);

            Provider.ExecuteNonQuery(command);
        }
        /// <summary>
        /// Recipient breadcrumbs share the activity instance id as their key:
        /// AddRecipientBreadCrumb writes them, GetRecipientsFromRecipientBreadCrumbs reads them,
        /// and this call sends only that id.
        /// </summary>
        public override void ClearRecipientBreadCrumbs(long activityInstanceId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_ClearRecipientBreadCrumbs");

            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Stores, per recipient, the user, organization, email, behavior type, creator, original
        /// creator and source. GetRecipientsFromRecipientBreadCrumbs later reads all of these back
        /// into a RecipientCreationResult.
        /// </summary>
        public override void AddRecipientBreadCrumb(long workflowInstanceId, long activityInstanceId, int userId, int organizationId,
            string email, Guid messageBehaviorType, int createdById, int createdByOriginalId, MessageSource source)
        {

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_AddRecipientBreadCrumbs");

            command.AddInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId);
            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
            command.AddInParameter("@userId", DbType.Int32, userId);
            command.AddInParameter("@organizationId", DbType.Int32, organizationId);
            command.AddInParameter("@email", DbType.String, email);
            command.AddInParameter("@messageBehaviorType", DbType.Guid, messageBehaviorType);
            command.AddInParameter("@createdBy", DbType.Int32, createdById);
            command.AddInParameter("@createdByOriginalId", DbType.Int32, createdByOriginalId);
            command.AddInParameter("@source", DbType.Byte, source);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Returns one result per breadcrumb row, or an empty list when none exist for the activity
        /// instance.
        /// </summary>
        public override IEnumerable<RecipientCreationResult> GetRecipientsFromRecipientBreadCrumbs(long activityInstanceId)
        {
            IDataReader dr = null;
            List<RecipientCreationResult> recipients = new List<RecipientCreationResult>();

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetRecipientBreadCrumbs");
            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);

            using (dr = Provider.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    // Unlike department recipients, these results keep email, behavior type,
                    // creator ids and source from the row. The escalation level stays NotSet with
                    // 0, and a null time zone id again falls back to the local zone.
                    RecipientCreationResult result = new RecipientCreationResult(
                        dr.Get<int>("fldToId"),
                        dr.Get<string>("fldEmail"),
                        dr.Get<Guid>("fldMessageBehaviorType"),
                        dr.Get<int>("fldOrgId"),
                        Obs.EscalationLevel.NotSet,
                        0,
                        dr.Get<Guid>("fldCalendarId"),
                        dr.Get<string>("fldTimeZoneId") == null ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(dr.Get<string>("fldTimeZoneId")),
                        dr.Get<int>("fldCreatedBy"),
                        dr.Get<int>("fldCreatedByOriginalId"),
                        dr.Get<MessageSource>("fldSource"));

                    recipients.Add(result);
                }
            }
            return recipients;
        }
        /// <summary>
        /// Recalls a message for a single organization. Unlike RecallMessageInstance, it sends no
        /// subject, body or date.
        /// </summary>
        public override void RecallMessageInstanceOrganization(long messageInstanceId, int organizationId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_RecallMessageInstanceOrganization");
            command.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);
            command.AddInParameter("@organizationId", DbType.Int32, organizationId);
            Provider.ExecuteNonQuery(command);
        }
        #endregion
        #region TaskReminder

        /// <summary>
        /// Returns the reminder linked to a message for one user, or null when there is no row;
        /// only the first row is used. Both ids are read from the row here, whereas
        /// GetTaskReminderInstance copies them from its arguments.
        /// </summary>
        public override TaskReminderInstanceMetadata GetTaskReminderInstanceByMessageInstance(long messageInstanceId, int userId)
        {
            TaskReminderInstanceMetadata instance = null;

            using (IDataReader reader = Provider.ExecuteReader(
                CommandType.StoredProcedure,
                "spRT_GetTaskReminderInstanceByMessageInstance",
                Provider.CreateInParameter("@messageInstanceId", DbType.Int64, messageInstanceId),
                Provider.CreateInParameter("@userId", DbType.Int32, userId)))
            {
                if (reader.Read())
                {
                    instance = new TaskReminderInstanceMetadata();
                    instance.RelatedTaskInstanceId = reader.Get<long>("fldRelatedAIId");
                    instance.UserId = reader.Get<int>("fldUserId");
                    instance.MessageInstanceId = reader.GetNullable<long>("fldAIId");
                    instance.DueDate = reader.Get<DateTime>("fldDate");
                    instance.Mode = reader.Get<TaskReminderMode>("fldMode");
                    instance.Status = reader.Get<TaskReminderStatus>("fldStatus");
                    instance.CreatedAt = reader.Get<DateTime>("fldCreatedAt");
                    instance.UpdatedAt = reader.Get<DateTime>("fldUpdatedAt");
                }
            }

            return instance;
        }

        /// <summary>
        /// Returns the reminder a user has on one task, or null when there is no row.
        /// </summary>
        public override TaskReminderInstanceMetadata GetTaskReminderInstance(long taskInstanceId, int userId)
        {
            TaskReminderInstanceMetadata instance = null;

            using (IDataReader reader = Provider.ExecuteReader(
                CommandType.StoredProcedure,
                "spRT_GetTaskReminderInstance",
                Provider.CreateInParameter("@taskInstanceId", DbType.Int64, taskInstanceId),
                Provider.CreateInParameter("@userId", DbType.Int32, userId)))
            {
                if (reader.Read())
                {
                    instance = new TaskReminderInstanceMetadata();
                    // These two are set from the arguments, not read from the row.
                    instance.RelatedTaskInstanceId = taskInstanceId;
                    instance.UserId = userId;
                    instance.MessageInstanceId = reader.GetNullable<long>("fldAIId");
                    instance.DueDate = reader.Get<DateTime>("fldDate");
                    instance.Mode = reader.Get<TaskReminderMode>("fldMode");
                    instance.Status = reader.Get<TaskReminderStatus>("fldStatus");
                    instance.CreatedAt = reader.Get<DateTime>("fldCreatedAt");
                    instance.UpdatedAt = reader.Get<DateTime>("fldUpdatedAt");
                }
            }

            return instance;
        }

        /// <summary>
        /// Reads only the first row, so which reminder counts as last defined depends on the order
        /// the procedure returns rows in. Returns null for a user with none.
        /// </summary>
        public override TaskReminderInstanceMetadata GetLastDefinedTaskReminderInstanceOfUser(int userId)
        {
            TaskReminderInstanceMetadata instance = null;

            using (IDataReader reader = Provider.ExecuteReader(
                CommandType.StoredProcedure,
                "spRT_GetLastDefinedTaskReminderInstanceOfUser",
                Provider.CreateInParameter("@userId", DbType.Int32, userId)))
            {
                if (reader.Read())
                {
                    instance = new TaskReminderInstanceMetadata();
                    instance.RelatedTaskInstanceId = reader.Get<long>("fldRelatedAIId");
                    instance.UserId = reader.Get<int>("fldUserId");
                    instance.MessageInstanceId = reader.GetNullable<long>("fldAIId");
                    instance.DueDate = reader.Get<DateTime>("fldDate");
                    instance.Mode = reader.Get<TaskReminderMode>("fldMode");
                    instance.Status = reader.Get<TaskReminderStatus>("fldStatus");
                    instance.CreatedAt = reader.Get<DateTime>("fldCreatedAt");
                    instance.UpdatedAt = reader.Get<DateTime>("fldUpdatedAt");
                }
            }

            return instance;
        }

        /// <summary>
        /// Sends every field, including CreatedAt, so the caller should pass a fully loaded or
        /// fully built reminder. Mode and Status go as Byte parameters.
        /// </summary>
        public override void UpdateTaskReminderInstance(TaskReminderInstanceMetadata data)
        {
            Provider.ExecuteNonQuery(
                CommandType.StoredProcedure,
                "spRT_UpdateTaskReminderInstance",
                Provider.CreateInParameter("@taskInstanceId", DbType.Int64, data.RelatedTaskInstanceId),
                Provider.CreateInParameter("@userId", DbType.Int32, data.UserId),
                Provider.CreateInParameter("@messageInstanceId", DbType.Int64, data.MessageInstanceId),
                Provider.CreateInParameter("@date", DbType.DateTime, data.DueDate),
                Provider.CreateInParameter("@mode", DbType.Byte, data.Mode),
                Provider.CreateInParameter("@status", DbType.Byte, data.Status),
                Provider.CreateInParameter("@createdAt", DbType.DateTime, data.CreatedAt),
                Provider.CreateInParameter("@updatedAt", DbType.DateTime, data.UpdatedAt));
        }

        /// <summary>
        /// Identifies the reminder by task instance and user, the same pair GetTaskReminderInstance
        /// looks it up by.
        /// </summary>
        public override void DeleteTaskReminderInstance(long taskInstanceId, int userId)
        {
            Provider.ExecuteNonQuery(
                CommandType.StoredProcedure,
                "spRT_DeleteTaskReminderInstance",
                Provider.CreateInParameter("@taskInstanceId", DbType.Int64, taskInstanceId),
                Provider.CreateInParameter("@userId", DbType.Int32, userId));
        }

        #region BreadCrumbs

        /// <summary>
        /// Stores only the user, due date, mode and status alongside the workflow and activity ids.
        /// The message instance id and timestamps are not stored, and
        /// GetTaskReminderInstancesFromBreadCrumbs fills those itself.
        /// </summary>
        public override void AddTaskReminderInstanceBreadCrumbs(long workflowInstanceId, long activityInstanceId,
            TaskReminderInstanceMetadata data)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_AddTaskReminderInstanceBreadCrumbs");

            command.AddInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId);
            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
            command.AddInParameter("@userId", DbType.Int32, data.UserId);
            command.AddInParameter("@date", DbType.DateTime, data.DueDate);
            command.AddInParameter("@mode", DbType.Byte, data.Mode);
            command.AddInParameter("@status", DbType.Byte, data.Status);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Deletes by activity instance and user, the same pair the add call writes alongside the
        /// reminder data.
        /// </summary>
        public override void DeleteTaskReminderInstanceBreadCrumbs(long activityInstanceId, int userId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_DeleteTaskReminderInstanceBreadCrumbs");

            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
            command.AddInParameter("@userId", DbType.Int32, userId);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Rebuilds reminders from breadcrumbs as new objects with no message instance and both
        /// timestamps set to now. For example, with now at 09:00, every returned reminder has
        /// CreatedAt and UpdatedAt at 09:00, whatever its due date.
        /// </summary>
        public override IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesFromBreadCrumbs(
            long activityInstanceId, DateTime now)
        {
            IDataReader dr = null;
            List<TaskReminderInstanceMetadata> taskReminders = new List<TaskReminderInstanceMetadata>();

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetTaskReminderInstancesFromBreadCrumbs");
            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
            command.AddInParameter("@now", DbType.DateTime, now);

            using (dr = Provider.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    TaskReminderInstanceMetadata taskReminder = new TaskReminderInstanceMetadata();
                    // The related task id comes from fldIActId here, not from the fldRelatedAIId
                    // column the other reminder reads use.
                    taskReminder.RelatedTaskInstanceId = dr.Get<long>("fldIActId");
                    taskReminder.UserId = dr.Get<int>("fldUserId");
                    taskReminder.MessageInstanceId = null;
                    taskReminder.DueDate = dr.Get<DateTime>("fldDate");
                    taskReminder.Mode = dr.Get<TaskReminderMode>("fldMode");
                    taskReminder.Status = dr.Get<TaskReminderStatus>("fldStatus");
                    taskReminder.CreatedAt = now;
                    taskReminder.UpdatedAt = now;

                    taskReminders.Add(taskReminder);
                }
            }

            return taskReminders;
        }

        /// <summary>
        /// Reads stored reminders for the activity instance with all their columns, including the
        /// message id and saved timestamps. now is only passed to the procedure and is not copied
        /// onto the results.
        /// </summary>
        public override IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesForBreadCrumbs(long activityInstanceId, DateTime now)
        {
            IDataReader dr = null;
            var taskReminders = new List<TaskReminderInstanceMetadata>();

            DbCommand command = Provider.CreateCommandByCommandType(
                CommandType.StoredProcedure, "spRT_GetTaskReminderInstancesForBreadCrumbs");
            command.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
            command.AddInParameter("@now", DbType.DateTime, now);

            using (dr = Provider.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    TaskReminderInstanceMetadata taskReminder = new TaskReminderInstanceMetadata();
                    taskReminder.RelatedTaskInstanceId = dr.Get<long>("fldRelatedAIId");
                    taskReminder.UserId = dr.Get<int>("fldUserId");
                    // The message id may be null here, unlike the breadcrumb-built reminders
                    // above, where it is always null.
                    taskReminder.MessageInstanceId = dr.GetNullable<long>("fldAIId");
                    taskReminder.DueDate = dr.Get<DateTime>("fldDate");
                    taskReminder.Mode = dr.Get<TaskReminderMode>("fldMode");
                    taskReminder.Status = dr.Get<TaskReminderStatus>("fldStatus");
                    taskReminder.CreatedAt = dr.Get<DateTime>("fldCreatedAt");
                    taskReminder.UpdatedAt = dr.Get<DateTime>("fldUpdatedAt");

                    taskReminders.Add(taskReminder);
                }
            }

            return taskReminders;
        }
        #endregion

        #endregion
    }
}
