/*
 * Missed-message policy that renews the broker dialog on the first connection opened after a loss
 * and otherwise does nothing.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System.Data.SqlClient;
    using SelleZo.Sequence.Runtime;

    internal sealed class IgnoreMissedMessagesBehavior : IMissedMessagesBehavior
    {
        private readonly ServiceBroker serviceBroker;
        /// <summary>
        /// Swapped between DoNothing and RestoreConnectionAfterConnectivityLoss. ConnectionLost
        /// arms the renewal, and the next ConnectionOpened runs it once.
        /// </summary>
        private System.Action<SqlConnection> behaveAction;

        public NotificationMissedMessagesBehaviorType BehaviorType => NotificationMissedMessagesBehaviorType.IgnoreMissedMessages;

        public IgnoreMissedMessagesBehavior(ServiceBroker serviceBroker)
        {
            this.serviceBroker = serviceBroker;
            this.behaveAction = DoNothing;
        }

        public void ConnectionOpened(SqlConnection connection)
        {
            this.behaveAction.Invoke(connection);
        }

        public void ConnectionLost()
        {
            this.behaveAction = RestoreConnectionAfterConnectivityLoss;
        }

        private void RestoreConnectionAfterConnectivityLoss(SqlConnection connection)
        {
            // Disarms before calling Renew, so if Renew throws, later opened connections do not
            // retry it.
            this.behaveAction = DoNothing;
            this.serviceBroker.Renew(connection);
        }

        private static void DoNothing(SqlConnection connection)
        {
        }
    }
}
