namespace SelleZo.Sequence.Globalization
{
    using System;

    /// <summary>
    /// Yearly rule of a business calendar, in one of three forms (as the calendar's rule editor
    /// writes and reads them): every Interval years on the start date (Interval not 0); Duraion
    /// days from DayInMonth of MonthInYear (DayInMonth above 0); or the WeekInMonth DayOfWeek of
    /// MonthInYear. It sits beside the daily, weekly and monthly rules.
    /// </summary>
    [Serializable]
    public class YearlyRecurrenceRule : RecurrenceRule
    {
        /// <summary>
        /// Creates a new YearlyRecurrenceRule: every year on its start date, today.
        /// </summary>
        public YearlyRecurrenceRule()
        {
            Name = "Noname";
            StartDate = DateTime.Today;
            EndDate = DateTime.Today;
            Interval = 1;
            FromTime = ZeroTime;
            ToTime = ZeroTime;
            WeekInMonth = WeekOfMonth.First;
            DayOfWeek = DayOfWeek.Sunday;
            MonthInYear = MonthOfYear.January;
        }

        /// <summary>The first day of the range form (1-31); 0 in the other forms.</summary>
        public short DayInMonth { get; set; }

        /// <summary>How many days the range form lasts.</summary>
        public short Duraion { get; set; }

        public WeekOfMonth WeekInMonth { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        public MonthOfYear MonthInYear { get; set; }
    }
}
