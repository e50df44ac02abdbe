/*
 * Byte-backed validation rule kinds numbered from 1, so 0 matches no member.
 */
using System;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    public enum FormFieldValidationRuleType : byte
    {
        SystemDefined = 1,
        UserDefined = 2
    }
}
