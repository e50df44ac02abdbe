/*
 * Field-less marker message, routed by its type alone to OnMessage(QueryWorkBatchMessage).
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class QueryWorkBatchMessage : Message
    {
    }
}
