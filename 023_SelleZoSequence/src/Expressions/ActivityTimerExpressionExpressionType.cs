/*
 * Serializable timer expression categories numbered implicitly from None as zero, so reordering
 * members changes their values.
 */
using System;

namespace SelleZo.Sequence.Expressions
{
    [Serializable]
    public enum ActivityTimerExpressionExpressionType
    {
        None,
        Users,
        Departments,
        Fields,
        Roles,
        Calendars,
        SqlFunctions
    }
}
