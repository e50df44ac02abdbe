namespace SelleZo.Sequence.Globalization
{
    using System;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;          // do not remove! used for linq extension methods
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Holds at most one WorkingDay per weekday. Both Add overloads enforce this, but the int
    /// indexer setter does not check it.
    /// </summary>
    [XmlInclude(typeof(WorkingDay))]
    [XmlInclude(typeof(TimeSpan))]
    [Serializable]
    public class WorkingDayCollection : ICollection<WorkingDay>
    {
        private List<WorkingDay> workingDays;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingDayCollection"/> class.
        /// </summary>
        public WorkingDayCollection()
        {
            workingDays = new List<WorkingDay>();
        }

        /// <summary>
        /// Adds the specified day.
        /// </summary>
        /// <param name="day">The day.</param>
        /// <param name="fromTime">From time.</param>
        /// <param name="toTime">To time.</param>
        /// <param name="isWorkingDay">if set to <c>true</c> [is working day].</param>
        public void Add(DayOfWeek day, TimeSpan fromTime, TimeSpan toTime, bool isWorkingDay)
        {
            WorkingDay wd = new WorkingDay(day, fromTime, toTime, isWorkingDay);
            this.Add(wd);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            workingDays.Clear();
        }

        /// <summary>
        /// Adds the specified working day.
        /// </summary>
        /// <param name="workingDay">The working day.</param>
        public void Add(WorkingDay workingDay)
        {
            // Rejects a second entry for the same weekday, whatever its times or IsWorkingDay
            // flag. A null workingDay throws before the check.
            if (IsDayExists(workingDay.WeekDay) == false)
            {
                workingDays.Add(workingDay);
            }
            else
            {
                throw ThrowUtil.DuplicateDayInCalendar();
            }
        }

        /// <summary>
        /// Gets the specified week day.
        /// </summary>
        public WorkingDay this[DayOfWeek weekDay]
        {
            get
            {
                // Returns null when the weekday has no entry.
                return workingDays.FirstOrDefault(wd => wd.WeekDay == weekDay);
            }
        }

        /// <summary>
        /// Gets the specified date.
        /// </summary>
        public WorkingDay this[DateTime date]
        {
            get
            {
                // Only the weekday of date is used. Both date and time are ignored.
                return workingDays.FirstOrDefault(wd => wd.WeekDay == date.DayOfWeek);
            }
        }

        /// <summary>
        /// Returns the first entry found on date or on a later day. daysAfter is 0 when date itself
        /// has an entry. Entries with IsWorkingDay false still match.
        /// </summary>
        public WorkingDay GetClosestWorkingDay(DateTime date, out int daysAfter)
        {
            WorkingDay workingDay = null;
            // An empty collection is rejected here, because the loop below would otherwise never
            // end. Any non-empty collection ends within 7 steps.
            if (workingDays.Count == 0) { throw ThrowUtil.WorkingDaysAreNotConfiguredException(); }
            // Starts at -1 because the counter is incremented once for the day that matches.
            // Example: entries only for Monday and a Saturday date give daysAfter 2.
            daysAfter = -1;
            while (workingDay == null)
            {
                workingDay = this[date];
                // The date is moved forward even after a match. Only the local copy changes, and
                // the caller never sees it.
                date = date.AddDays(1);
                daysAfter++;
            }
            return workingDay; 
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return workingDays.Count; }
        }

        /// <summary>
        /// Determines whether [is day exists] [the specified day].
        /// </summary>
        /// <param name="day">The day.</param>
        /// <returns>
        /// 	<c>true</c> if [is day exists] [the specified day]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsDayExists(DayOfWeek day)
        {
            // Matching is by weekday only.
            return workingDays.FirstOrDefault(wd => wd.WeekDay == day) != null;
        }

        public WorkingDay this[int index]
        {
            get { return workingDays[index]; }
            // Replaces the entry at that position without the duplicate-weekday check that Add
            // performs.
            set { workingDays[index] = value; }
        }
        #region ICollection<WorkingDay> Members


        public void CopyTo(WorkingDay[] array, int index)
        {
            workingDays.CopyTo(array, index);
        }



        public bool Contains(WorkingDay item)
        {
            // Uses reference equality, because WorkingDay does not override Equals.
            return workingDays.Contains(item);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(WorkingDay item)
        {
            return workingDays.Remove(item);
        }

        #endregion

        #region IEnumerable<WorkingDay> Members

        public IEnumerator<WorkingDay> GetEnumerator()
        {
            return workingDays.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
