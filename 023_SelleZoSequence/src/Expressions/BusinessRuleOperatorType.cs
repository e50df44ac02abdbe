using System;

namespace SelleZo.Sequence.Expressions
{
    /// <summary>
    /// Explicit byte values keep serialized rules stable. None applies only to a single rule.
    /// </summary>
    [Serializable]
    public enum BusinessRuleOperatorType : byte
    {
        /// <summary>
        /// Only single rule - Operator type does not matter
        /// </summary>
        None = 0,

        /// <summary>
        /// OR type
        /// </summary>
        Or = 1,

        /// <summary>
        /// AND type
        /// </summary>
        And = 2
    }
}
