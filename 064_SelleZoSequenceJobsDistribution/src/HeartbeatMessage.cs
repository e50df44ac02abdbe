/*
 * Carries only the base Message fields; stations dispatch it by type to its own handler.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class HeartbeatMessage : Message
    {
    }
}
