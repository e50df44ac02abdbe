using System;

namespace SelleZo.Sequence.Expressions
{
    /// <summary>
    /// Values are fixed and stored as a byte. Keep them even though the enum is obsolete, because
    /// existing serialized data can still carry them.
    /// </summary>
    [Serializable]
    [Obsolete("Time units are not used anymore for activity timers. Use only pure time expressions.")]
    public enum ActivityTimerExpressionTimeUnits : byte
    {
        /// <summary>
        /// Seconds
        /// </summary>
        Seconds = 0,

        /// <summary>
        /// Minutes
        /// </summary>
        Minutes = 1,

        /// <summary>
        /// Hours
        /// </summary>
        Hours = 2,

        /// <summary>
        /// Days
        /// </summary>
        Days = 3
    }
}
