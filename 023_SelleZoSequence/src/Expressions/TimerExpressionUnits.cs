using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions
{
	/// <summary>
	/// The backing type is byte, so the declared order fixes the stored values 0 to 3; add new
	/// units only at the end.
	/// </summary>
	[Serializable]
    public enum TimerExpressionUnits : byte
    {
        /// <summary>
        /// The time expression is evaluated in seconds.
        /// </summary>
        Seconds,
        /// <summary>
        /// The time expression is evaluated in minutes.
        /// </summary>
        Minutes,
        /// <summary>
        /// The time expression is evaluated in hours.
        /// </summary>
        Hours,
        /// <summary>
        /// The time expression is evaluated in days.
        /// </summary>
        Days
    }
}
