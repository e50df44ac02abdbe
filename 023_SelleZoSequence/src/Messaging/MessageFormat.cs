/*
 * Byte-backed body formats numbered from 1: Html is 1 and PlainText is 2.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
    public enum MessageFormat : byte
    {
        Html = 1,
        PlainText = 2
    }
}
