/*
 * Byte-valued rule kinds in which the obsolete ActivityTimer keeps value 1, between Standard and
 * StandardTimer.
 */
namespace SelleZo.Sequence.Expressions
{
    public enum BusinessRuleType : byte
    {
        Standard = 0,
        StandardTimer = 2,

        [System.Obsolete("Use StandardTimer instead")]
        ActivityTimer = 1,
    }
}
