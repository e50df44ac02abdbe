using System;
using System.Xml.Serialization;
namespace SelleZo.Sequence.Globalization
{
    /// <summary>
    /// Describes a recurrence rule for establishing non-working days.
    /// </summary>
    [Serializable,
    XmlInclude(typeof(TimeSpan)),
    ]
    public abstract class RecurrenceRule
    {
        /// <summary>
        /// ZeroTime marks an all-day rule when used for both FromTime and ToTime.
        /// </summary>
        internal static readonly TimeSpan ZeroTime = TimeSpan.Zero;
        /// <summary>
        /// ZeroDate is DateTime.MinValue.
        /// </summary>
        internal static readonly DateTime ZeroDate = new DateTime();

        /// <summary>
        /// Constructor
        /// </summary>
        protected RecurrenceRule()
        {
        }

        /// <summary>
        /// Name of the recurrence rule. 
        /// This value will be used as a recurrence reason
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Rule execution interval. 
        /// Defines how often this rule will be applied. 
        /// The value is specified in value of rule type. 
        /// E.g., for OneYear recurrence type, a one-day interval requires an interval of 365 (366 during a leap year).
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// First execution starting date.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Recurrent execution end date.
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Specifies whether the items resulting from the execution of this rule are non working days or not.
        /// </summary>
        public bool IsNonWorkingDay
        {
            // A rule counts as a whole non-working day only when both FromTime and ToTime are
            // zero; any time window makes it a partial-day rule.
            get
            {
                if (FromTime.CompareTo(ToTime) == 0 && FromTime.CompareTo(ZeroTime) == 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// TimeSpan is not written by XmlSerializer, so the time values travel through the string
        /// properties below.
        /// </summary>
        [XmlIgnore]
        public TimeSpan FromTime { get; set; }

        [XmlIgnore]
        public TimeSpan ToTime { get; set; }

        /// <summary>
        /// The serialized form is TimeSpan.ToString, such as "08:30:00", and is parsed back with
        /// TimeSpan.Parse.
        /// </summary>
        [XmlElement("FromTime")]
        public string FromTimeString
        {
            get
            {
                return FromTime.ToString();
            }
            set
            {
                // An empty or missing element keeps the current value instead of failing, so older
                // XML without times loads as zero.
                if (!string.IsNullOrEmpty(value))
                    FromTime = TimeSpan.Parse(value);
            }
        }

        [XmlElement("ToTime")]
        public string ToTimeString
        {
            get
            {
                return ToTime.ToString();
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    ToTime = TimeSpan.Parse(value);
            }
        }

        /// <summary>
        /// Recurrence rule identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Returns a copy of the RecurrenceRule instance
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Describes a daily reoccurrence rule.
    /// </summary>
    [Serializable]
    public class DailyRecurrenceRule : RecurrenceRule
    {
        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        public DailyRecurrenceRule()
            : this("Noname", DateTime.Today, DateTime.Today, 1)
        {
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public DailyRecurrenceRule(string name, DateTime startDate, DateTime endDate)
            : this(name, startDate, endDate, 1)
        {
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        internal DailyRecurrenceRule(Guid id, string name, DateTime startDate, DateTime endDate)
            : this(id, name, startDate, endDate, 1)
        {
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="interval"></param>
        public DailyRecurrenceRule(string name, DateTime startDate, DateTime endDate, int interval)
            : this(name, startDate, endDate, interval, new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0))
        {
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="interval"></param>
        internal DailyRecurrenceRule(Guid id, string name, DateTime startDate, DateTime endDate, int interval)
            : this(id, name, startDate, endDate, interval, new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0))
        {
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        public DailyRecurrenceRule(string name, DateTime startDate, DateTime endDate, TimeSpan fromTime, TimeSpan toTime)
            : this(name, startDate, endDate, 1, fromTime, toTime)
        {
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        internal DailyRecurrenceRule(Guid id, string name, DateTime startDate, DateTime endDate, TimeSpan fromTime, TimeSpan toTime)
            : this(id, name, startDate, endDate, 1, fromTime, toTime)
        {
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="interval"></param>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        public DailyRecurrenceRule(string name, DateTime startDate, DateTime endDate, int interval, TimeSpan fromTime, TimeSpan toTime)
        {
            // Public constructors always generate a new Id; the internal overloads keep a given Id
            // when a stored rule is rebuilt.
            Id = Guid.NewGuid();

            Name = name;
            Interval = interval;
            StartDate = startDate;
            EndDate = endDate;
            FromTime = fromTime;
            ToTime = toTime;
        }

        /// <summary>
        /// Creates a new DailyRecurrenceRule.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="interval"></param>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        internal DailyRecurrenceRule(Guid id, string name, DateTime startDate, DateTime endDate, int interval, TimeSpan fromTime, TimeSpan toTime)
        {
            Id = id;

            Name = name;
            Interval = interval;
            StartDate = startDate;
            EndDate = endDate;
            FromTime = fromTime;
            ToTime = toTime;
        }
    }

    /// <summary>
    /// Describes a monthly reoccurrence rule.
    /// </summary>
    [Serializable]
    public class MonthlyRecurrenceRule : RecurrenceRule
    {
        /// <summary>
        /// Gets or sets day of the month for repeating rule execution. Valid values: 1-31. If this property is set to 0, than MonthlyRecurrenceInterval and MonthlyRecurrenceIntervalDay properties are used as calculation rule.
        /// </summary>
        public int DayOfEveryMonth { get; set; }

        /// <summary>
        /// Gets or sets week of the month for repeating rule execution. Valid only if DayOfEveryMonth property = 0
        /// </summary>
        public WeekOfMonth MonthlyRecurrenceInterval { get; set; }

        /// <summary>
        /// Gets or sets day of the week for repeating rule execution. Valid only if DayOfEveryMonth property = 0
        /// </summary>
        public DayOfWeek MonthlyRecurrenceDay { get; set; }

        /// <summary>
        /// Creates a new MonthlyRecurrenceRule.
        /// </summary>
        public MonthlyRecurrenceRule()
            : this("Noname", DateTime.Today, DateTime.Today, 1, 1, ZeroTime, ZeroTime, WeekOfMonth.First)
        {
        }

        /// <summary>
        /// Creates a new MonthlyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="dayOfEveryMonth">Recurrence of the Nth day of the month.</param>
        /// <param name="interval"></param>
        public MonthlyRecurrenceRule(string name, DateTime startDate, DateTime endDate, int dayOfEveryMonth, int interval)
            : this(name, startDate, endDate, dayOfEveryMonth, interval, ZeroTime, ZeroTime, WeekOfMonth.First)
        {
        }

        /// <summary>
        /// Creates a new MonthlyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="dayOfEveryMonth">Recurrence of the Nth day of the month.</param>
        /// <param name="interval"></param>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        /// <param name="weekOfMonth"></param>
        public MonthlyRecurrenceRule(string name, DateTime startDate, DateTime endDate, int dayOfEveryMonth, int interval, TimeSpan fromTime, TimeSpan toTime, WeekOfMonth weekOfMonth)
        {
            // This constructor never sets Id or MonthlyRecurrenceDay, so Id is Guid.Empty and the
            // day is Sunday unless assigned later.
            Name = name;
            StartDate = startDate;
            EndDate = endDate;
            DayOfEveryMonth = dayOfEveryMonth;
            Interval = interval;
            FromTime = fromTime;
            ToTime = toTime;
            MonthlyRecurrenceInterval = weekOfMonth;
        }

        /// <summary>
        /// Creates a new MonthlyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="monthlyReoccurrenceInterval">Reoccurrence of the Nth day in every month.</param>
        /// <param name="monthlyReoccurrenceIntervalDay"></param>
        /// <param name="interval"></param>
        public MonthlyRecurrenceRule(string name, DateTime startDate, DateTime endDate, WeekOfMonth monthlyReoccurrenceInterval, DayOfWeek monthlyReoccurrenceIntervalDay, int interval)
            : this(name, startDate, endDate, monthlyReoccurrenceInterval, monthlyReoccurrenceIntervalDay, interval, ZeroTime, ZeroTime)
        {
        }

        /// <summary>
        /// Creates a new MonthlyRecurrenceRule.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="monthlyReoccurrenceInterval">Reoccurrence of the Nth day in every month.</param>
        /// <param name="monthlyReoccurrenceIntervalDay"></param>
        /// <param name="interval"></param>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        public MonthlyRecurrenceRule(string name, DateTime startDate, DateTime endDate, WeekOfMonth monthlyReoccurrenceInterval, DayOfWeek monthlyReoccurrenceIntervalDay, int interval, TimeSpan fromTime, TimeSpan toTime)
        {
            Name = name;
            StartDate = startDate;
            EndDate = endDate;
            MonthlyRecurrenceInterval = monthlyReoccurrenceInterval;
            MonthlyRecurrenceDay = monthlyReoccurrenceIntervalDay;
            Interval = interval;
            FromTime = fromTime;
            ToTime = toTime;
        }

        /// <summary>
        /// Gets the date for the first execution of this rule.
        /// </summary>
        internal DateTime FirstRecurrenceRuleDate
        {
            // With a fixed day, a start past that day moves to the next month. Example: start 20
            // March with day 15 gives 15 April; start 10 March gives 15 March.
            get
            {
                if (DayOfEveryMonth != 0)
                {
                    if (StartDate.Day > DayOfEveryMonth)
                    {
                        // AddMonths keeps the year correct across December; a day beyond the
                        // target month's length gives the month's last day.
                        var nextMonth = StartDate.AddMonths(1);
                        return new DateTime(nextMonth.Year, nextMonth.Month, Math.Min(DayOfEveryMonth, DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month)));
                    }
                    else
                    {
                        return new DateTime(StartDate.Year, StartDate.Month, Math.Min(DayOfEveryMonth, DateTime.DaysInMonth(StartDate.Year, StartDate.Month)));
                    }
                }
                else
                {
                    // In week mode, a start date in an earlier week than the target week, or in
                    // the target week on or before the target weekday, is returned unchanged;
                    // otherwise the first of the next month is used.
                    WeekOfMonth weekOfMonthStart = GetWeekInterval(StartDate);
                    if (weekOfMonthStart < MonthlyRecurrenceInterval
                        || (weekOfMonthStart == MonthlyRecurrenceInterval && StartDate.DayOfWeek <= MonthlyRecurrenceDay))
                    {
                        return StartDate;
                    }
                    else
                    {
                        var nextMont = StartDate.AddMonths(1);
                        return new DateTime(nextMont.Year, nextMont.Month, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the week interval for a given month date.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        WeekOfMonth GetWeekInterval(DateTime date)
        {
            // Week number is the ceiling of Day/7, plus one when the date's weekday precedes the
            // month's first weekday. Example: the 9th, a Monday, in a month starting on Wednesday
            // gives 2 + 1 = 3.
            WeekOfMonth weekInterval = WeekOfMonth.First;
            int rem;
            int weeks = Math.DivRem(date.Day, 7, out rem);
            if (rem > 0)
                weeks++;

            if (new DateTime(date.Year, date.Month, 1).DayOfWeek > date.DayOfWeek)
                weeks++;

            // The count is cast straight to WeekOfMonth, so the enum values must equal the week
            // numbers.
            weekInterval = (WeekOfMonth)weeks;
            if (weekInterval == WeekOfMonth.Fourth)// check if we should be in last day
            {
                // A fourth-week date is promoted to Last when the month ends within the same week,
                // judged by the month-end weekday being later.
                DateTime lastDayMonth = date.AddDays((DateTime.DaysInMonth(date.Year, date.Month) - date.Day));
                if ((lastDayMonth.Day - date.Day) < 7 && lastDayMonth.DayOfWeek > date.DayOfWeek)
                    weekInterval = WeekOfMonth.Last;
            }
            return weekInterval;
        }
    }
}
