/*
 * Field-less marker message, routed by its type alone to OnMessage(LeaderQueryMessage).
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class LeaderQueryMessage : Message
    {
    }
}
