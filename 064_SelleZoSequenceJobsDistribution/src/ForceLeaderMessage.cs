/*
 * Carries only base Message fields; the receive self check admits it whatever its recipients or
 * sender.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class ForceLeaderMessage : Message
    {
    }
}
