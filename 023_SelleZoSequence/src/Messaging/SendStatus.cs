/*
 * Byte-backed send outcomes numbered from 1, so 0 matches no member.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
    public enum SendStatus: byte
    {
        NotSent = 1,
        Sent = 2,
        Failed = 3
    }
}
