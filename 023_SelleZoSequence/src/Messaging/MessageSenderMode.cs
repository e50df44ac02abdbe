/*
 * Byte-backed choice of message sender, with SystemDefault at 0 and therefore the default.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public enum MessageSenderMode : byte
    {
        SystemDefault,
        ActivityInstanceCreator,
        WorkflowInstanceCreator,
        Custom,
        WorkflowInstanceOwner
    }
}
