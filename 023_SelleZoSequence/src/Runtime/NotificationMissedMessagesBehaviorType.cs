namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// Defines subscription missed messages behavior.
    /// </summary>
    public enum NotificationMissedMessagesBehaviorType
    {
        /// <summary>
        /// Preserve missed messages when late subscriber is joined.
        /// </summary>
        PreserveMissedMessages = 0,
        /// <summary>
        /// Ignore missed messages when late subscriber is joined.
        /// It is needed for the cases when executed observer does not require missed messages.
        /// </summary>
        IgnoreMissedMessages = 1,
        /// <summary>
        /// Resend notifications missed while the connection was down (the engine's default
        /// notification instance asks for it; the SQL notification service preserves them).
        /// </summary>
        ResendNotifications = 2,
        /// <summary>
        /// Fail the request when messages can't be delivered (the jobs distribution stations ask for it).
        /// </summary>
        FailRequest = 3,
    }
}
