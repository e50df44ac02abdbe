/*
 * Plain mutable holder for one message's stored fields: sender and recipient ids, content, links,
 * read, due and completion state, reminder settings, send status and retry count, attachment and
 * culture details. It has no behaviour and no serialization attributes. The parameterless
 * constructor leaves every property at its type default, so callers must set each field they need.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using SelleZo.Sequence.Localization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// With no access modifier the class is internal, visible only inside its assembly.
    /// </summary>
    sealed class MessageInstanceMetadata
    {
        #region Constructors

        internal MessageInstanceMetadata()
        {
        }

        #endregion

        internal long Id { get; set; }

        internal int ToId { get; set; }

        /// <summary>
        /// Nullable, unlike ToId and FromId, so a message can be stored without an activity
        /// instance id.
        /// </summary>
        internal long? ActivityInstanceId { get; set; }

        internal MessageType MessageType { get; set; }

        internal MessageImportance Importance { get; set; }

        internal DateTime CreatedAt { get; set; }

        internal string Subject { get; set; }

        internal string Body { get; set; }

        internal MessageMode MessageMode { get; set; }

        internal string FormLink { get; set; }

        internal string Hyperlink { get; set; }

        internal bool IsRead { get; set; }

        internal string Email { get; set; }

        internal DateTime? DueDate { get; set; }

        internal DateTime? CompletedAt { get; set; }

        internal int FromId { get; set; }

        internal long? WorkflowInstanceId { get; set; }

        internal DateTime? UpdatedAt { get; set; }

        internal int? UpdatedById { get; set; }

        internal int? UpdatedByOriginalId { get; set; }

        internal bool HasReminder { get; set; }

        internal int RemindBefore { get; set; }

        internal int OrganizationId { get; set; }

        /// <summary>
        /// Any code that reads or writes this property gets an obsolete warning from the compiler.
        /// </summary>
        [Obsolete]
        internal byte QueueType { get; set; }
        internal Guid MessageBehaviorType { get; set; }

        internal SendStatus SendStatus { get; set; }

        internal int SendRetries { get; set; }

        internal DataKey KeyValue { get; set; }

        internal bool AutoFetch { get; set; }

        /// <summary>
        /// Null until assigned, because the constructor creates no dictionary; callers must create
        /// one before adding headers.
        /// </summary>
        internal Dictionary<string, object> Headers { get; set; }

        internal MessageFormat Format { get; set; }

        internal bool HasAttachments { get; set; }

        internal Guid AttachmentGroupId { get; set; }

        internal Guid CustomType { get; set; }

        /// <summary>
        /// Null until assigned; no culture is filled in by default.
        /// </summary>
        internal CultureInfo Culture { get; set; }

        internal int CreatedById { get; set; }

        internal int CreatedByOriginalId { get; set; }

        internal MessageSource Source { get; set; }

        internal string MessageTemplateName { get; set; }

    }
}
