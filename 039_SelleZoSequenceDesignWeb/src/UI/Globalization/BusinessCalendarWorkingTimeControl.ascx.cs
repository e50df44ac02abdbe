/*
 * A user control for one weekday's working hours: a working-day checkbox and hour and minute
 * drop-down lists for the start and end times. The time properties join the selected hour and
 * minute into a TimeSpan, and setting one selects the items whose values are those numbers as
 * text. Every render sets the localized day name and labels and disables the time inputs when the
 * day is not a working day.
 */
using System;
using SelleZo.Sequence.Design.Properties;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using PresentationControls = SelleZo.Sequence.Forms.Web.UI.Controls;
using Utils = SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Globalization
{
    using Sequence = SelleZo.Sequence.Globalization;
    // Inside the namespace: the core's SelleZo.Sequence.Rs (which the designer sees) would hide the using above.
    using Rs = SelleZo.Sequence.Design.Properties.Rs;

    public class BusinessCalendarWorkingTimeControl : UserControl
    {
        /// <summary>
        /// A plain field, not kept in ViewState, so the owner must set DayofWeek on every request
        /// before render.
        /// </summary>
        private DayOfWeek dayOfWeek;
        protected Label DayNameLabel;
        protected HtmlInputCheckBox WorkingDayCheckBox;
        protected Label StartLabel;
        protected DropDownList StartHourDropDownList;
        protected DropDownList StartMinutesDropDownList;
        protected Label EndLabel;
        protected DropDownList EndHourDropDownList;
        protected DropDownList EndMinutesDropDownList;
        
        public DayOfWeek DayofWeek
        {
            get { return this.dayOfWeek; }
            set { this.dayOfWeek = value; }
        }

        public bool IsWorkingDay
        {
            get { return this.WorkingDayCheckBox.Checked; }
            set { this.WorkingDayCheckBox.Checked = value; }
        }

        /// <summary>
        /// Unparsable or empty selections count as zero, so no selection reads as 00:00.
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                int hour = 0;
                int minutes = 0;
                int.TryParse(StartHourDropDownList.SelectedValue, out hour);
                int.TryParse(StartMinutesDropDownList.SelectedValue, out minutes);

                return new TimeSpan(hour, minutes, 0);
            }
            set
            {
                TimeSpan time = value;
                // Selects by unpadded numbers, so 9:05 looks for items valued "9" and "5"; the
                // lists must use values in that form.
                this.StartHourDropDownList.SelectedValue = time.Hours.ToString();
                this.StartMinutesDropDownList.SelectedValue = time.Minutes.ToString();
            }
        }

        public TimeSpan EndTime
        {
            get
            { 
                int hour = 0;
                int minutes = 0;
                int.TryParse(EndHourDropDownList.SelectedValue, out hour);
                int.TryParse(EndMinutesDropDownList.SelectedValue, out minutes);

                return new TimeSpan(hour, minutes, 0); 
            }
            set 
            {
                TimeSpan time = value;
                this.EndHourDropDownList.SelectedValue = time.Hours.ToString();
                this.EndMinutesDropDownList.SelectedValue = time.Minutes.ToString();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The DayOfWeek value indexes DayNames, Sunday being 0.
            this.DayNameLabel.Text = Sequence.GlobalizationInfo.Current.DateTimeFormatInfo.DayNames[(int)this.dayOfWeek];
            this.StartLabel.Text = Rs.Start;
            this.EndLabel.Text = Rs.End;

            // The checkbox state at render time decides whether the labels and lists are enabled.
            this.StartLabel.Enabled = this.WorkingDayCheckBox.Checked;
            this.EndLabel.Enabled = this.WorkingDayCheckBox.Checked;
            this.StartHourDropDownList.Enabled = this.WorkingDayCheckBox.Checked;
            this.StartMinutesDropDownList.Enabled = this.WorkingDayCheckBox.Checked;
            this.EndHourDropDownList.Enabled = this.WorkingDayCheckBox.Checked;
            this.EndMinutesDropDownList.Enabled = this.WorkingDayCheckBox.Checked;
        }
    }
}
