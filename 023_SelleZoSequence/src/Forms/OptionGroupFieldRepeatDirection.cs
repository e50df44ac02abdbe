/*
 * Byte-backed layout direction for option groups: Horizontal is 0 and Vertical is 1.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Forms
{
	[Serializable]
    public enum OptionGroupFieldRepeatDirection : byte
    {
        Horizontal,
        Vertical
    }
}
