using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Date picker. It is written as the browser's own date input, which posts the date as
    /// yyyy-MM-dd and keeps the choice between MinDate and MaxDate.
    /// </summary>
    [EmbeddedSkin("Calendar")]
    [ValidationProperty("SelectedDate")]
    public partial class RadDatePicker : RadWebControl, IPostBackDataHandler
    {
        private static readonly object EventSelectedDateChanged = new object();
        private RadDateInput dateInput;
        private DateTime? previousDate;

        /// <summary>The picker's text box: the style set on it is given to the input the picker renders.</summary>
        [Browsable(false)]
        public RadDateInput DateInput
        {
            get { return dateInput ?? (dateInput = new RadDateInput()); }
        }

        [DefaultValue(null)]
        public virtual DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        /// <summary>The earliest date that can be chosen.</summary>
        public virtual DateTime MinDate
        {
            get { return GetViewStateValue("MinDate", new DateTime(1980, 1, 1)); }
            set { ViewState["MinDate"] = value; }
        }

        /// <summary>The latest date that can be chosen.</summary>
        public virtual DateTime MaxDate
        {
            get { return GetViewStateValue("MaxDate", new DateTime(2099, 12, 31)); }
            set { ViewState["MaxDate"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool AutoPostBack
        {
            get { return GetViewStateValue("AutoPostBack", false); }
            set { ViewState["AutoPostBack"] = value; }
        }

        public event EventHandler<Calendar.SelectedDateChangedEventArgs> SelectedDateChanged
        {
            add { Events.AddHandler(EventSelectedDateChanged, value); }
            remove { Events.RemoveHandler(EventSelectedDateChanged, value); }
        }

        /// <summary>The HTML input type: "date" here, "datetime-local" or "time" in the derived pickers.</summary>
        protected virtual string InputType
        {
            get { return "date"; }
        }

        /// <summary>The invariant format the input type writes and posts its value in.</summary>
        protected virtual string ValueFormat
        {
            get { return "yyyy-MM-dd"; }
        }

        protected virtual void OnSelectedDateChanged(Calendar.SelectedDateChangedEventArgs e)
        {
            var handler = (EventHandler<Calendar.SelectedDateChangedEventArgs>)Events[EventSelectedDateChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            string css = "RadPicker RadPicker_" + RuntimeSkin;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_dateInput");
            if (InputType != "time")
            {
                writer.AddAttribute("min", MinDate.ToString(ValueFormat, CultureInfo.InvariantCulture));
                writer.AddAttribute("max", MaxDate.ToString(ValueFormat, CultureInfo.InvariantCulture));
            }
            DateTime? date = SelectedDate;
            writer.AddAttribute(HtmlTextWriterAttribute.Value, date.HasValue ? date.Value.ToString(ValueFormat, CultureInfo.InvariantCulture) : string.Empty);
            if (!IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            if (AutoPostBack && Page != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            }
            if (dateInput != null)
            {
                foreach (string key in dateInput.Style.Keys)
                {
                    writer.AddStyleAttribute(key, dateInput.Style[key]);
                }
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Takes the posted date; an empty or unreadable value, or one outside MinDate and MaxDate,
        /// clears the selection. Returns true when the date changed.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || !IsEnabled)
            {
                return false;
            }
            DateTime? date = null;
            DateTime parsed;
            if (DateTime.TryParseExact(posted, ValueFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
                && parsed >= MinDate && parsed <= MaxDate)
            {
                date = parsed;
            }
            if (date == SelectedDate)
            {
                return false;
            }
            previousDate = SelectedDate;
            SelectedDate = date;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnSelectedDateChanged(new Calendar.SelectedDateChangedEventArgs(previousDate, SelectedDate));
        }
    }

    /// <summary>Date and time picker, written as the browser's date-and-time input.</summary>
    public class RadDateTimePicker : RadDatePicker
    {
        protected override string InputType
        {
            get { return "datetime-local"; }
        }

        protected override string ValueFormat
        {
            get { return "yyyy-MM-ddTHH:mm"; }
        }
    }

    /// <summary>
    /// Time picker, written as the browser's time input; a posted time is taken as that time of
    /// the current day.
    /// </summary>
    public class RadTimePicker : RadDateTimePicker
    {
        /// <summary>The time of day of the selected date; setting it selects that time today.</summary>
        public virtual TimeSpan? SelectedTime
        {
            get { return SelectedDate.HasValue ? SelectedDate.Value.TimeOfDay : (TimeSpan?)null; }
            set { SelectedDate = value.HasValue ? DateTime.Today.Add(value.Value) : (DateTime?)null; }
        }

        protected override string InputType
        {
            get { return "time"; }
        }

        protected override string ValueFormat
        {
            get { return "HH:mm"; }
        }
    }
}
