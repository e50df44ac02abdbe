using System;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Expressions.Built_in
{
	/// <summary>
	/// Functions expressions call by bare name, e.g. "TimerInterval(rt, rt.CurrentDate, 5, 2, null)".
	/// </summary>
	public static class BuiltInFunctions
	{
		/// <summary>
		/// The duration of interval time units (a <see cref="TimerExpressionUnits"/> value) counted
		/// from start. Without a calendar every hour counts; with the id of a business calendar
		/// (or the calendar itself) the units are counted in its working time, days as its
		/// working days. A calendar id that names no calendar counts every hour.
		/// </summary>
		public static TimeSpan TimerInterval(RuntimeExpression rt, DateTime start, int interval, byte units, object calendar)
		{
			BusinessCalendar workingTime = calendar as BusinessCalendar;
			if (workingTime == null && calendar != null && !(calendar is DBNull))
			{
				Guid id = calendar is Guid ? (Guid)calendar : new Guid(calendar.ToString());
				if (id != Guid.Empty)
					workingTime = BusinessCalendar.GetCalendar(id, rt.Engine);
			}

			switch ((TimerExpressionUnits)units)
			{
				case TimerExpressionUnits.Seconds:
					return Count(workingTime, start, TimeSpan.FromSeconds(interval));
				case TimerExpressionUnits.Minutes:
					return Count(workingTime, start, TimeSpan.FromMinutes(interval));
				case TimerExpressionUnits.Hours:
					return Count(workingTime, start, TimeSpan.FromHours(interval));
				default:
					return workingTime == null ? TimeSpan.FromDays(interval) : workingTime.AddWorkingDays(start, interval) - start;
			}
		}

		static TimeSpan Count(BusinessCalendar workingTime, DateTime start, TimeSpan interval)
		{
			return workingTime == null ? interval : workingTime.AddWorkingTime(start, interval) - start;
		}
	}
}
