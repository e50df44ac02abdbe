/*
 * Abstract base for the message each state builds for StationStateBase.Stop.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal abstract class StationDisconnectedMessage : Message
    {
    }
}
