/*
 * Carries only the base Message fields; its type alone selects the election handler.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class ElectionMessage : Message
    {
    }
}
