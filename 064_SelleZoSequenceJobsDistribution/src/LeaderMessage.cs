/*
 * Field-less marker message, routed by its type alone to OnMessage(LeaderMessage).
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class LeaderMessage : Message
    {
    }
}
