namespace SelleZo.Sequence.Messaging
{
    using System;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Represents a result of creating a message recipient.
    /// </summary>
    public class RecipientCreationResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecipientCreationResult"/> class.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="calendarId">The calendar id.</param>
        public RecipientCreationResult(int userId, Guid calendarId)
            : this(userId, string.Empty, Guid.Empty, 0, EscalationLevel.NotSet, 0, calendarId, TimeZoneInfo.Local, WorkflowRuntime.Engine.GetCurrentUser().UserId, WorkflowRuntime.Engine.GetCurrentUser().OriginalUserId, MessageSource.Undefined, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecipientCreationResult"/> class.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="email">The email.</param>
        /// <param name="queueType">Type of the queue.</param>
        /// <param name="organizationId">The organization id.</param>
        /// <param name="escalationLevel">The escalation level.</param>
        /// <param name="organizationRoleId">The organization role id.</param>
        /// <param name="calendarId">The calendar id.</param>
        [Obsolete]
        public RecipientCreationResult(int userId, string email, byte queueType, int organizationId, EscalationLevel escalationLevel, int organizationRoleId, Guid calendarId)
            : this(userId, email, Guid.Empty, organizationId, escalationLevel, organizationRoleId, calendarId, TimeZoneInfo.Local, WorkflowRuntime.Engine.GetCurrentUser().UserId, WorkflowRuntime.Engine.GetCurrentUser().OriginalUserId, MessageSource.Undefined, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecipientCreationResult"/> class.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="email">The email.</param>
        /// <param name="messageBehaviorType">Type of the message behavior.</param>
        /// <param name="organizationId">The organization id.</param>
        /// <param name="escalationLevel">The escalation level.</param>
        /// <param name="organizationRoleId">The organization role id.</param>
        /// <param name="calendarId">The calendar id.</param>
        [Obsolete]
        public RecipientCreationResult(int userId, string email, Guid messageBehaviorType, int organizationId, EscalationLevel escalationLevel, int organizationRoleId, Guid calendarId)
            : this(userId, email, messageBehaviorType, organizationId, escalationLevel, organizationRoleId, calendarId, TimeZoneInfo.Local, WorkflowRuntime.Engine.GetCurrentUser().UserId, WorkflowRuntime.Engine.GetCurrentUser().OriginalUserId, MessageSource.Undefined, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecipientCreationResult"/> class.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="email">The email.</param>
        /// <param name="messageBehaviorType">Type of the message behavior.</param>
        /// <param name="organizationId">The organization id.</param>
        /// <param name="escalationLevel">The escalation level.</param>
        /// <param name="organizationRoleId">The organization role id.</param>
        /// <param name="calendarId">The calendar id.</param>
        /// <param name="timeZone">Specifies the time zone under which to calculate due date</param>
        public RecipientCreationResult(int userId, string email, Guid messageBehaviorType, int organizationId, EscalationLevel escalationLevel, int organizationRoleId, Guid calendarId, TimeZoneInfo timeZone)
            : this(userId, email, messageBehaviorType, organizationId, escalationLevel, organizationRoleId, calendarId, timeZone, WorkflowRuntime.Engine.GetCurrentUser().UserId, WorkflowRuntime.Engine.GetCurrentUser().OriginalUserId, MessageSource.Undefined, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecipientCreationResult"/> class.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="email">The email.</param>
        /// <param name="messageBehaviorType">Type of the message behavior.</param>
        /// <param name="organizationId">The organization id.</param>
        /// <param name="escalationLevel">The escalation level.</param>
        /// <param name="organizationRoleId">The organization role id.</param>
        /// <param name="calendarId">The calendar id.</param>
        /// <param name="timeZone">Specifies the time zone under which to calculate due date</param>
        /// <param name="createdById">Specifies who created this message instance.</param>
        /// <param name="createdByOriginalId">Specifies who is the owner of the workflow for which this message instance was created.</param>
        /// <param name="source">Specifies the source of this message instance.</param>
        public RecipientCreationResult(int userId, string email, Guid messageBehaviorType, int organizationId, EscalationLevel escalationLevel, int organizationRoleId, Guid calendarId, TimeZoneInfo timeZone, int createdById, int createdByOriginalId, MessageSource source)
            : this(userId, email, messageBehaviorType, organizationId, escalationLevel, organizationRoleId, calendarId, timeZone, createdById, createdByOriginalId, source, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecipientCreationResult"/> class.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="email">The email.</param>
        /// <param name="messageBehaviorType">Type of the message behavior.</param>
        /// <param name="organizationId">The organization id.</param>
        /// <param name="escalationLevel">The escalation level.</param>
        /// <param name="organizationRoleId">The organization role id.</param>
        /// <param name="calendarId">The calendar id.</param>
        /// <param name="timeZone">Specifies the time zone under which to calculate due date</param>
        /// <param name="createdById">Specifies who created this message instance.</param>
        /// <param name="createdByOriginalId">Specifies who is the owner of the workflow for which this message instance was created.</param>
        /// <param name="source">Specifies the source of this message instance.</param>
        /// <param name="useCreationProperties">Specifies whether the creation properties are used.</param>
        internal RecipientCreationResult(int userId, string email, Guid messageBehaviorType, int organizationId, EscalationLevel escalationLevel, int organizationRoleId, Guid calendarId, TimeZoneInfo timeZone, int createdById, int createdByOriginalId, MessageSource source, bool useCreationProperties)
        {
            this.UserId = userId;
            this.Email = email;
            // The queue type is always reset to 0, even by the overload that takes a queueType
            // argument.
            this.QueueType = 0;
            this.OrganizationId = organizationId;
            this.EscalationLevel = escalationLevel;
            this.OrganizationRoleId = organizationRoleId;
            this.CalendarId = calendarId;
            this.MessageBehaviorType = messageBehaviorType;
            this.TimeZone = timeZone;
            CreatedById = createdById;
            CreatedByOriginalId = createdByOriginalId;
            Source = source;
            UseCreationProperties = useCreationProperties;
        }


        /// <summary>
        /// Gets the user id.
        /// </summary>
        /// <value>The user id.</value>
        public int UserId { get; private set; }

        /// <summary>
        /// Gets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email { get; private set; }

        /// <summary>
        /// Gets the type of the queue.
        /// </summary>
        /// <value>The type of the queue.</value>
        [Obsolete]
        public byte QueueType { get; private set; }

        /// <summary>
        /// Gets the type of the message behavior.
        /// </summary>
        /// <value>The type of the message behavior.</value>
        public Guid MessageBehaviorType { get; internal set; }

        /// <summary>
        /// Gets the organization id.
        /// </summary>
        /// <value>The organization id.</value>
        public int OrganizationId { get; private set; }

        /// <summary>
        /// Gets the escalation level.
        /// </summary>
        /// <value>The escalation level.</value>
        public EscalationLevel EscalationLevel { get; private set; }

        /// <summary>
        /// Gets the organization role id.
        /// </summary>
        /// <value>The organization role id.</value>
        public int OrganizationRoleId { get; private set; }

        /// <summary>
        /// Gets the calendar id.
        /// </summary>
        /// <value>The calendar id.</value>
        public Guid CalendarId { get; private set; }

        /// <summary>
        /// Gets the time zone.
        /// </summary>
        /// <value>The time zone.</value>
        public TimeZoneInfo TimeZone { get; private set; }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>, otherwise false.
        /// </returns>
        public override bool Equals(object obj)
        {
            var recipientCreationResult = obj as RecipientCreationResult;

            bool result = false;

            // CalendarId, TimeZone, creator IDs, Source and AutoFetch are left out, so results
            // that differ only in those are equal.
            if (recipientCreationResult != null &&
                this.UserId == recipientCreationResult.UserId &&
                this.Email == recipientCreationResult.Email &&
                this.MessageBehaviorType == recipientCreationResult.MessageBehaviorType &&
                this.OrganizationId == recipientCreationResult.OrganizationId &&
                this.EscalationLevel == recipientCreationResult.EscalationLevel &&
                this.OrganizationRoleId == recipientCreationResult.OrganizationRoleId)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same six fields that Equals compares, keeping equal objects on the same
            // hash, e.g. "5|a@b|...|0|NotSet|0".
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}", this.UserId, this.Email, this.MessageBehaviorType, this.OrganizationId, this.EscalationLevel, this.OrganizationRoleId).GetHashCode();
        }

        /// <summary>
        /// Gets value indicating if to automatically fetch this message instance.
        /// </summary>
        /// <value>A value indicating if to automatically fetch this message instance.</value>
        public bool AutoFetch { get; internal set; }

        /// <summary>
        /// Gets value indicates the Id of the User that created this Message Instance.
        /// </summary>
        public int CreatedById { get; internal set; }

        /// <summary>
        /// Gets value indicates the Original Id of the User that created this Message Instance.
        /// </summary>
        public int CreatedByOriginalId { get; internal set; }

        /// <summary>
        /// Gets value indicates the source of this Message Instance.
        /// </summary>
        public MessageSource Source { get; internal set; }

        internal bool UseCreationProperties { get; set; }

    }
}
