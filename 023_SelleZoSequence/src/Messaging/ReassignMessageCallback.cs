/*
 * Callback receiving the read-only message instances to reassign, plus caller-supplied state.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public delegate void ReassignMessageCallBack(ReadOnlyCollection<MessageInstance> messageInstancesToReassign, object state);
}
