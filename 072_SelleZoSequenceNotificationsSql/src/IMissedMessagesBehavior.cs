/*
 * Declares callbacks for SQL connection loss and reopening, plus the missed-messages behavior type
 * the strategy reports.
 */
using System.Data.SqlClient;

namespace SelleZo.Sequence.Notifications.Sql
{
    internal interface IMissedMessagesBehavior
    {
        void ConnectionLost();
        void ConnectionOpened(SqlConnection connection);

        SelleZo.Sequence.Runtime.NotificationMissedMessagesBehaviorType BehaviorType { get; }
    }
}
