namespace SelleZo.Sequence.Globalization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Working days and recurring days off of an organization, read from the calendar table.
    /// Dates are reckoned as in the Gregorian calendar.
    /// </summary>
    [Serializable]
    public sealed class BusinessCalendar : Calendar, ISystemDefinitionObjectConverter
    {
        private static readonly GregorianCalendar gregorian = new GregorianCalendar();

        public BusinessCalendar(Guid id)
        {
            this.Id = id;
            this.WorkingDays = new WorkingDayCollection();
            this.RecurrenceRules = new RecurrenceRuleCollection();
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DayOfWeek FirstDayOfWeek { get; set; }

        public WorkingDayCollection WorkingDays { get; set; }

        public RecurrenceRuleCollection RecurrenceRules { get; set; }

        /// <summary>
        /// A new, empty calendar with a new id.
        /// </summary>
        public static BusinessCalendar Create()
        {
            return new BusinessCalendar(Guid.NewGuid());
        }

        public static BusinessCalendar GetCalendar(Guid id, IServiceProvider provider)
        {
            return BusinessCalendarSystemDefinitionObject.GetCalendar(id, provider);
        }

        public ISystemDefinitionObject ToSystemDefinitionObject()
        {
            return BusinessCalendarSystemDefinitionObject.ToSystemDefinitionObject(this);
        }

        #region Working time

        /// <summary>
        /// The moment at which <paramref name="workingTime"/> of working time counted from
        /// <paramref name="start"/> ends: each day gives the hours of its weekday's working day,
        /// less the time its recurrence rules take off.
        /// </summary>
        internal DateTime AddWorkingTime(DateTime start, TimeSpan workingTime)
        {
            CheckWorkingDays();
            if (workingTime <= TimeSpan.Zero)
                return start;

            for (DateTime day = start.Date; ; day = day.AddDays(1))
            {
                foreach (KeyValuePair<TimeSpan, TimeSpan> period in GetWorkingPeriods(day))
                {
                    DateTime from = day + period.Key > start ? day + period.Key : start;
                    DateTime to = day + period.Value;
                    if (to <= from)
                        continue;
                    if (to - from >= workingTime)
                        return from + workingTime;
                    workingTime -= to - from;
                }
            }
        }

        /// <summary>
        /// The same time of day <paramref name="days"/> working days after <paramref name="start"/>:
        /// a day counts when it keeps working hours that no recurrence rule takes off.
        /// </summary>
        internal DateTime AddWorkingDays(DateTime start, int days)
        {
            CheckWorkingDays();
            DateTime end = start;
            while (days > 0)
            {
                end = end.AddDays(1);
                if (GetWorkingPeriods(end.Date).Count > 0)
                    days--;
            }
            return end;
        }

        /// <summary>
        /// How many weekdays of the calendar have working hours.
        /// </summary>
        internal int WorkingDaysInWeek
        {
            get { return WorkingDays.Count(d => d.IsWorkingDay && d.ToTime > d.FromTime); }
        }

        private void CheckWorkingDays()
        {
            if (WorkingDaysInWeek == 0)
                throw ThrowUtil.WorkingDaysAreNotConfiguredException();
        }

        /// <summary>
        /// The working hours of the date (times of day, from and to): those of its weekday's
        /// working day, none on a day a rule takes off, less the hours a rule takes off.
        /// </summary>
        private List<KeyValuePair<TimeSpan, TimeSpan>> GetWorkingPeriods(DateTime date)
        {
            var periods = new List<KeyValuePair<TimeSpan, TimeSpan>>();
            WorkingDay workingDay = WorkingDays[date];
            if (workingDay == null || !workingDay.IsWorkingDay || workingDay.ToTime <= workingDay.FromTime)
                return periods;

            periods.Add(new KeyValuePair<TimeSpan, TimeSpan>(workingDay.FromTime, workingDay.ToTime));
            foreach (RecurrenceRule rule in RecurrenceRules.Where(r => OccursOn(r, date)))
            {
                if (rule.IsNonWorkingDay)
                    return new List<KeyValuePair<TimeSpan, TimeSpan>>();

                var left = new List<KeyValuePair<TimeSpan, TimeSpan>>();
                foreach (KeyValuePair<TimeSpan, TimeSpan> period in periods)
                {
                    if (rule.FromTime > period.Key)
                        left.Add(new KeyValuePair<TimeSpan, TimeSpan>(period.Key, rule.FromTime < period.Value ? rule.FromTime : period.Value));
                    if (rule.ToTime < period.Value)
                        left.Add(new KeyValuePair<TimeSpan, TimeSpan>(rule.ToTime > period.Key ? rule.ToTime : period.Key, period.Value));
                }
                periods = left;
            }
            return periods;
        }

        /// <summary>
        /// Whether the rule falls on the date: a date from its start to its end date, every
        /// Interval days, weeks (on its weekdays), months (on its day of the month, or its weekday
        /// of the week of the month) or years (on its start date; else for Duraion days from
        /// DayInMonth of MonthInYear; else on its weekday of the week of MonthInYear).
        /// </summary>
        private static bool OccursOn(RecurrenceRule rule, DateTime date)
        {
            DateTime first = rule.StartDate.Date;
            if (date < first || date > rule.EndDate.Date)
                return false;

            int interval = Math.Max(1, rule.Interval);
            var weekly = rule as WeeklyRecurrenceRule;
            if (weekly != null)
            {
                int weeks = ((date - first).Days + (int)first.DayOfWeek) / 7;
                return weekly.RecurrenceRuleDays.Contains(date.DayOfWeek) && weeks % interval == 0;
            }

            var monthly = rule as MonthlyRecurrenceRule;
            if (monthly != null)
            {
                int months = (date.Year - first.Year) * 12 + date.Month - first.Month;
                bool day = monthly.DayOfEveryMonth != 0
                    ? date.Day == monthly.DayOfEveryMonth
                    : date.DayOfWeek == monthly.MonthlyRecurrenceDay && IsInWeekOfMonth(date, monthly.MonthlyRecurrenceInterval);
                return day && months % interval == 0;
            }

            var yearly = rule as YearlyRecurrenceRule;
            if (yearly != null)
            {
                if (yearly.Interval != 0)
                    return date.Month == first.Month && date.Day == first.Day && (date.Year - first.Year) % interval == 0;
                if (yearly.DayInMonth > 0)
                {
                    for (int year = date.Year - 1; year <= date.Year; year++)
                    {
                        DateTime from = new DateTime(year, (int)yearly.MonthInYear, Math.Min(yearly.DayInMonth, DateTime.DaysInMonth(year, (int)yearly.MonthInYear)));
                        if (date >= from && date < from.AddDays(Math.Max((short)1, yearly.Duraion)))
                            return true;
                    }
                    return false;
                }
                return date.Month == (int)yearly.MonthInYear && date.DayOfWeek == yearly.DayOfWeek && IsInWeekOfMonth(date, yearly.WeekInMonth);
            }

            return (date - first).Days % interval == 0;
        }

        /// <summary>
        /// Whether the date is the week's (first, second, …) of its weekday in its month; Last is
        /// the last of them.
        /// </summary>
        private static bool IsInWeekOfMonth(DateTime date, WeekOfMonth week)
        {
            return week == WeekOfMonth.Last
                ? date.Day + 7 > DateTime.DaysInMonth(date.Year, date.Month)
                : (date.Day - 1) / 7 + 1 == (int)week;
        }

        #endregion

        #region Calendar

        public override int[] Eras
        {
            get { return gregorian.Eras; }
        }

        public override DateTime AddMonths(DateTime time, int months)
        {
            return gregorian.AddMonths(time, months);
        }

        public override DateTime AddYears(DateTime time, int years)
        {
            return gregorian.AddYears(time, years);
        }

        public override int GetDayOfMonth(DateTime time)
        {
            return gregorian.GetDayOfMonth(time);
        }

        public override DayOfWeek GetDayOfWeek(DateTime time)
        {
            return gregorian.GetDayOfWeek(time);
        }

        public override int GetDayOfYear(DateTime time)
        {
            return gregorian.GetDayOfYear(time);
        }

        public override int GetDaysInMonth(int year, int month, int era)
        {
            return gregorian.GetDaysInMonth(year, month, era);
        }

        public override int GetDaysInYear(int year, int era)
        {
            return gregorian.GetDaysInYear(year, era);
        }

        public override int GetEra(DateTime time)
        {
            return gregorian.GetEra(time);
        }

        public override int GetMonth(DateTime time)
        {
            return gregorian.GetMonth(time);
        }

        public override int GetMonthsInYear(int year, int era)
        {
            return gregorian.GetMonthsInYear(year, era);
        }

        public override int GetYear(DateTime time)
        {
            return gregorian.GetYear(time);
        }

        public override bool IsLeapDay(int year, int month, int day, int era)
        {
            return gregorian.IsLeapDay(year, month, day, era);
        }

        public override bool IsLeapMonth(int year, int month, int era)
        {
            return gregorian.IsLeapMonth(year, month, era);
        }

        public override bool IsLeapYear(int year, int era)
        {
            return gregorian.IsLeapYear(year, era);
        }

        public override DateTime ToDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, int era)
        {
            return gregorian.ToDateTime(year, month, day, hour, minute, second, millisecond, era);
        }

        #endregion
    }
}
