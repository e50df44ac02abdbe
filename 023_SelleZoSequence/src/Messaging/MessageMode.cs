using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// The values skip 2 and 3, so the numbers are fixed; new members must not reuse them.
    /// </summary>
    public enum MessageMode: byte
    {
        /// <summary>
        /// 0: Just inserts task in queue
        /// </summary>
        None,

        /// <summary>
        /// 1: Inserts task in queue and sends four links (PDF, ActionDocument, TaskDocument, HotLinks)
        /// </summary>
        SendLink = 1,

        /// <summary>
        /// 4: Just Sends email
        /// </summary>
        EmailOnly = 4
    }	
}
