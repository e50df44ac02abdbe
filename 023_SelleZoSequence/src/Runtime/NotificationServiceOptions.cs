/*
 * Holds settings for a notification service: a required name, an optional scope, and how missed
 * messages are handled, which starts out as preserving them.
 */
namespace SelleZo.Sequence.Runtime
{
    using System;

    public sealed class NotificationServiceOptions
    {
        public string Name { get; set; }

        public string Scope { get; set; }

        public NotificationMissedMessagesBehaviorType ConnectivityBehavior { get; set; }

        public NotificationServiceOptions(string name)
        {
            // Null is rejected only here; the public setter accepts any value later.
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.ConnectivityBehavior = NotificationMissedMessagesBehaviorType.PreserveMissedMessages;
        }
    }
}
