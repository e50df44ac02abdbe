/*
 * A read-only list of message behavior types, created only inside the assembly. It wraps the
 * supplied list, so changes to that list show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// The registered message behavior types.
    /// </summary>
    public sealed class MessageBehaviorTypeCollection : ReadOnlyCollection<MessageBehaviorType>
    {
        internal MessageBehaviorTypeCollection(IList<MessageBehaviorType> items)
            : base(items)
        {
        }
    }
}
