namespace SelleZo.Sequence.Globalization
{
    using System;
    using System.Globalization;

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
