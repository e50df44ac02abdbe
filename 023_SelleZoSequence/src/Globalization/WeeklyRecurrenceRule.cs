namespace SelleZo.Sequence.Globalization
{
    using System;
    using System.Collections.Generic;
    using System.Transactions;

    /// <summary>
    /// Weekly rule: RecurrenceRuleDays lists the weekdays it fires on, and Interval is set to 1 by
    /// every constructor that doesn't take it.
    /// </summary>
    [Serializable]
    public class WeeklyRecurrenceRule : RecurrenceRule
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklyRecurrenceRule"/> class.
        /// </summary>
		public WeeklyRecurrenceRule()
            : this("Noname", DateTime.Today, DateTime.Today, new List<DayOfWeek>(), 1)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklyRecurrenceRule"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="recurrenceRuleDays">The recurrence rule days.</param>
        public WeeklyRecurrenceRule(string name, DateTime startDate, DateTime endDate, List<DayOfWeek> recurrenceRuleDays)
            : this(name, startDate, endDate, recurrenceRuleDays, 1)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklyRecurrenceRule"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="recurrenceRuleDays">The recurrence rule days.</param>
        /// <param name="interval">The interval.</param>
        public WeeklyRecurrenceRule(string name, DateTime startDate, DateTime endDate, List<DayOfWeek> recurrenceRuleDays, int interval)
            : this(name, startDate, endDate, recurrenceRuleDays, interval, ZeroTime, ZeroTime)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklyRecurrenceRule"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="recurrenceRuleDays">The recurrence rule days.</param>
        /// <param name="fromTime">From time.</param>
        /// <param name="toTime">To time.</param>
		public WeeklyRecurrenceRule(string name, DateTime startDate, DateTime endDate, List<DayOfWeek> recurrenceRuleDays, TimeSpan fromTime, TimeSpan toTime)
            : this(name, startDate, endDate, recurrenceRuleDays, 1, fromTime, toTime)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklyRecurrenceRule"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="recurrenceRuleDays">The recurrence rule days.</param>
        /// <param name="interval">The interval.</param>
        /// <param name="fromTime">From time.</param>
        /// <param name="toTime">To time.</param>
		public WeeklyRecurrenceRule(string name, DateTime startDate, DateTime endDate, List<DayOfWeek> recurrenceRuleDays, int interval, TimeSpan fromTime, TimeSpan toTime)
        {
            Name = name;
            StartDate = startDate;
            EndDate = endDate;
            RecurrenceRuleDays = recurrenceRuleDays;
            Interval = interval;
            FromTime = fromTime;
            ToTime = toTime;
        }

        /// <summary>
        /// Gets or sets the recurrence rule days.
        /// </summary>
        /// <value>The recurrence rule days.</value>
		public List<DayOfWeek> RecurrenceRuleDays { get; set; }

        /// <summary>
        /// Gets the first recurrence rule date.
        /// </summary>
        /// <value>The first recurrence rule date.</value>
        internal DateTime FirstRecurrenceRuleDate
        {
            // Loops forever when RecurrenceRuleDays is empty, as it is after the parameterless
            // constructor. At least one weekday must be present before reading this.
            get
            {
                // The search begins on StartDate itself, so the result is StartDate when StartDate
                // already falls on a listed weekday. The time of day is kept.
                DateTime firstRRDate = StartDate;

                while (RecurrenceRuleDays.Contains(firstRRDate.DayOfWeek) == false)
                {
                    firstRRDate = firstRRDate.AddDays(1);
                }

                return firstRRDate;
            }
        }

        /// <summary>
        /// Calculates the week difference.
        /// </summary>
        /// <param name="date">The date.</param>
        public int CalculateWeekDifference(DateTime date)
        {
            int remainder;
            // Uses DayOfYear, so it only holds when date and StartDate fall in the same year.
            // Across a year boundary the difference goes negative. Example: StartDate day 10, date
            // day 25 gives 2 weeks with remainder 1.
            int result = Math.DivRem(date.DayOfYear - this.StartDate.DayOfYear, 7, out remainder);
            // A partial week counts as one more week only when the date's weekday comes earlier
            // than StartDate's. That means the calendar week boundary, which starts on Sunday, was
            // crossed.
            if (remainder > 0)
            {
                // DayOfWeek compares by its enum value, with Sunday as 0 and Saturday as 6.
                if (date.DayOfWeek < this.StartDate.DayOfWeek)
                {
                    result++;
                }
            }
            return result;
        }
    }
}
