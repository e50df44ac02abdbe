/*
 * Byte-backed message kinds numbered from 1, so the default value 0 matches neither member.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
    public enum MessageType : byte
    {
        Notification = 1,
        Task = 2
    }
}
