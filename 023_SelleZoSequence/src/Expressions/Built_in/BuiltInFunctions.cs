using System;

namespace SelleZo.Sequence.Expressions.Built_in
{
	/// <summary>
	/// Functions expressions call by bare name, e.g. "TimerInterval(rt, rt.CurrentDate, 5, 2, null)".
	/// </summary>
	public static class BuiltInFunctions
	{
		/// <summary>
		/// The duration of interval time units (a <see cref="TimerExpressionUnits"/> value) counted
		/// from start. Without a calendar every hour counts; working-time calendars are not
		/// supported here and are refused.
		/// </summary>
		public static TimeSpan TimerInterval(RuntimeExpression rt, DateTime start, int interval, byte units, object calendar)
		{
			if (calendar != null)
				throw new NotSupportedException("Working-time timer intervals need a business calendar service.");

			switch ((TimerExpressionUnits)units)
			{
				case TimerExpressionUnits.Seconds:
					return TimeSpan.FromSeconds(interval);
				case TimerExpressionUnits.Minutes:
					return TimeSpan.FromMinutes(interval);
				case TimerExpressionUnits.Hours:
					return TimeSpan.FromHours(interval);
				default:
					return TimeSpan.FromDays(interval);
			}
		}
	}
}
