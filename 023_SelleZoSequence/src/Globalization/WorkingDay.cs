namespace SelleZo.Sequence.Globalization
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Working-day entry for XML serialization. The times are written through string properties
    /// because XmlSerializer does not write TimeSpan values as elements.
    /// </summary>
    [XmlInclude(typeof(TimeSpan))]
    [Serializable]
    public class WorkingDay
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingDay"/> class.
        /// </summary>
        public WorkingDay() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingDay"/> class.
        /// </summary>
        /// <param name="weekDay">The week day.</param>
        /// <param name="fromTime">From time.</param>
        /// <param name="toTime">To time.</param>
        /// <param name="isWorkingDay">if set to <c>true</c> [is working day].</param>
		internal WorkingDay(DayOfWeek weekDay, TimeSpan fromTime, TimeSpan toTime, bool isWorkingDay)
        {
            WeekDay = weekDay;
            FromTime = fromTime;
            ToTime = toTime;
            IsWorkingDay = isWorkingDay;
        }

        /// <summary>
        /// Gets or sets the week day.
        /// </summary>
        /// <value>The week day.</value>
        public DayOfWeek WeekDay { get; set; }

        /// <summary>
        /// Gets or sets from time.
        /// </summary>
        /// <value>From time.</value>
		[XmlIgnore()]
		public TimeSpan FromTime { get; set; }

        /// <summary>
        /// Gets or sets to time.
        /// </summary>
        /// <value>To time.</value>
		[XmlIgnore()]
		public TimeSpan ToTime { get; set; }

		/// <summary>
		/// Holds FromTime in the XML, in TimeSpan's default format, such as "08:30:00".
		/// </summary>
		[XmlElement("FromTime")]
		public string FromTimeString
		{
			get { return FromTime.ToString(); }
			set
			{
				// A missing or empty element leaves FromTime unchanged, which is zero on a newly
				// deserialized object. A text that cannot be parsed throws a FormatException.
				if (!String.IsNullOrEmpty(value))
				{
					FromTime = TimeSpan.Parse(value);
				}
			}
		}

		[XmlElement("ToTime")]
		public string ToTimeString
		{
			get { return ToTime.ToString(); }
			set
			{
				// Same rule as FromTimeString: empty input keeps the current ToTime, and text that
				// cannot be parsed throws.
				if (!String.IsNullOrEmpty(value))
				{
					ToTime = TimeSpan.Parse(value);
				}
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this instance is working day.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is working day; otherwise, <c>false</c>.
        /// </value>
        public bool IsWorkingDay { get; set; }
    }
}
