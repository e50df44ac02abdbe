using System;
using System.ComponentModel;
using System.Globalization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Date entry as text: the selected date is shown in the date format of the culture, and the
    /// posted text is read back in that culture. Text that is no date, or lies outside MinDate and
    /// MaxDate, clears the date.
    /// </summary>
    [EmbeddedSkin("Input")]
    public class RadDateInput : RadInputControl
    {
        [DefaultValue(null)]
        public virtual DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        /// <summary>Format the date is shown in; "d" (the culture's short date) unless set.</summary>
        [DefaultValue("d")]
        public virtual string DateFormat
        {
            get { return GetViewStateValue("DateFormat", "d"); }
            set { ViewState["DateFormat"] = value; }
        }

        public virtual DateTime MinDate
        {
            get { return GetViewStateValue("MinDate", new DateTime(1980, 1, 1)); }
            set { ViewState["MinDate"] = value; }
        }

        public virtual DateTime MaxDate
        {
            get { return GetViewStateValue("MaxDate", new DateTime(2099, 12, 31)); }
            set { ViewState["MaxDate"] = value; }
        }

        /// <summary>Culture the date is written and read in; the current culture unless set.</summary>
        public virtual CultureInfo Culture
        {
            get { return GetViewStateValue("Culture", CultureInfo.CurrentCulture); }
            set { ViewState["Culture"] = value; }
        }

        public override string Text
        {
            get
            {
                DateTime? date = SelectedDate;
                return date.HasValue ? date.Value.ToString(DateFormat, Culture) : string.Empty;
            }
            set
            {
                DateTime date;
                if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, Culture, DateTimeStyles.None, out date)
                    && date >= MinDate && date <= MaxDate)
                {
                    SelectedDate = date;
                }
                else
                {
                    SelectedDate = null;
                }
            }
        }
    }
}
