/*
 * Callback receiving the read-only message instances to recall, plus caller-supplied state.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public delegate void RecallMessageCallBack(ReadOnlyCollection<MessageInstance> messageInstancesToRecall, object state);
}
