/*
 * Missed-message policy that reacts to neither an opened nor a lost connection, leaving the broker
 * dialog and anything queued on it untouched.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System.Data.SqlClient;
    using SelleZo.Sequence.Runtime;

    internal sealed class PreserveMissedMessagesBehavior : IMissedMessagesBehavior
    {
        public NotificationMissedMessagesBehaviorType BehaviorType => NotificationMissedMessagesBehaviorType.PreserveMissedMessages;

        public void ConnectionOpened(SqlConnection connection)
        {
        }

        public void ConnectionLost()
        {
        }
    }
}
