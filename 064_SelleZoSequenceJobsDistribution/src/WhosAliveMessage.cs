/*
 * Serializable message with no fields; its type alone is its content.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	sealed class WhosAliveMessage : Message { }
}
