using System;

namespace SelleZo.Sequence.Forms
{
    /// <summary>
    /// Numbering starts at 1, so a stored 0 matches no named member.
    /// </summary>
    [Serializable]
    public enum FormFieldValidationRuleType : byte
    {
        SystemDefined = 1,
        UserDefined = 2,
        // The studio's input validation page (002): the standard (system) rules and the user's own.
        Standard = SystemDefined,
        User = UserDefined
    }
}
