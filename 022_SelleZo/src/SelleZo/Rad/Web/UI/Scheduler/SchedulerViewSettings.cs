/*
 * Holds the display settings of a scheduler's day, multi-day and agenda views and its edit form.
 * Each constructor sets the defaults, and every property is a plain auto-property with no
 * validation, so any value can be set. MultiDayViewSettings derives from DayViewSettings, which
 * gives it all the day view's hours and flags plus its own day count and column headers.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The settings a scheduler's day view is shown with.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DayViewSettings
    {
        public DayViewSettings()
        {
            // The visible day runs from 8:00 to 18:00 and the work day from 8:00 to 17:00. Nothing
            // here checks that a start comes before its end or that the work day falls inside the
            // visible day.
            DayStartTime = new TimeSpan(8, 0, 0);
            DayEndTime = new TimeSpan(18, 0, 0);
            WorkDayStartTime = new TimeSpan(8, 0, 0);
            WorkDayEndTime = new TimeSpan(17, 0, 0);
            // "D" is the .NET standard long date format pattern.
            HeaderDateFormat = "D";
            ShowHoursColumn = true;
            ShowResourceHeaders = true;
            ShowHiddenAppointmentsIndicator = true;
            UserSelectable = true;
        }

        public TimeSpan DayStartTime { get; set; }
        public TimeSpan DayEndTime { get; set; }
        public TimeSpan WorkDayStartTime { get; set; }
        public TimeSpan WorkDayEndTime { get; set; }
        public string HeaderDateFormat { get; set; }
        public bool EnableExactTimeRendering { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShowHiddenAppointmentsIndicator { get; set; }
        public bool ShowHoursColumn { get; set; }
        public bool ShowResourceHeaders { get; set; }
        public bool UserSelectable { get; set; }
    }

    /// <summary>The settings a scheduler's multi-day view is shown with: a day view over several days.</summary>
    public class MultiDayViewSettings : DayViewSettings
    {
        /// <summary>
        /// The base constructor runs first, so the day view defaults are set before the seven days
        /// and column header defaults are added.
        /// </summary>
        public MultiDayViewSettings()
        {
            NumberOfDays = 7;
            // This custom format gives the abbreviated day name and the day of the month, for
            // example "Mon, 3".
            ColumnHeaderDateFormat = "ddd, d";
            ShowDateHeaders = true;
        }

        public int NumberOfDays { get; set; }
        public string ColumnHeaderDateFormat { get; set; }
        public bool ShowDateHeaders { get; set; }
    }

    /// <summary>How the agenda view marks an appointment's resource.</summary>
    public enum ResourceMarkerType
    {
        None,
        Block,
        Bar
    }

    /// <summary>The settings a scheduler's agenda view is shown with: the appointments of some days as a list.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AgendaViewSettings
    {
        public AgendaViewSettings()
        {
            NumberOfDays = 7;
            ShowColumnHeaders = true;
            ShowDateHeaders = true;
            ShowResourceHeaders = true;
            UserSelectable = true;
        }

        public int NumberOfDays { get; set; }
        /// <summary>
        /// Column widths are not set in the constructor, so they stay Unit.Empty.
        /// </summary>
        public Unit DateColumnWidth { get; set; }
        public Unit TimeColumnWidth { get; set; }
        public Unit ResourceColumnWidth { get; set; }
        /// <summary>
        /// Not set in the constructor, so it starts as None, the enum's zero member.
        /// </summary>
        public ResourceMarkerType ResourceMarkerType { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public bool ShowDateHeaders { get; set; }
        public bool ShowResourceHeaders { get; set; }
        public bool UserSelectable { get; set; }
    }

    /// <summary>The formats the advanced (edit) form shows dates and times in.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AdvancedFormSettings
    {
        public AdvancedFormSettings()
        {
            // "d" and "t" are the .NET standard short date and short time patterns.
            DateFormat = "d";
            TimeFormat = "t";
        }

        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
    }
}
