/*
 * Edits one business-calendar recurrence rule (daily, weekly, monthly or yearly) in a dialog and
 * returns the finished rule to the window that opened it. The rule lives in ViewState under
 * Definition. On the first render OnPreRender fills every list and copies the rule into the
 * controls; the Initialized flag keeps this from running again. The change handlers then either
 * swap the rule for a new subclass or turn on only the inputs and validators of the chosen
 * sub-option. Save reads the controls back into Definition, serializes it inside a wizard-options
 * object and writes a script that sets window.returnValue and closes the dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Design.UserControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using TextBox = SelleZo.Sequence.Forms.Web.UI.Controls.TextBox;
using Label = System.Web.UI.WebControls.Label;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Globalization
{
    /// <summary>
    /// Fields that no code here assigns are filled by ASP.NET from the control's markup by matching
    /// ID; the few lists and labels whose order depends on the culture are built in
    /// CreateChildControls instead.
    /// </summary>
    public class BusinessCalendarRecurrenceRuleEditor : SequenceUserControl
    {
        /// <summary>
        /// Each constant is used both as the RecurrencePatternRadioButtons index and as the
        /// RecurrenceMultiView view index, so the radio items and the views must stay in this same
        /// order.
        /// </summary>
        private const int DailyIndex = 0;
        private const int WeeklyIndex = 1;
        private const int MonthlyIndex = 2;
        private const int YearlyIndex = 3;

        /// <summary>
        /// These dropdowns and labels are created in CreateChildControls rather than declared in
        /// markup, so their order inside the order divs can follow the culture.
        /// </summary>
        protected DropDownList MonthlyOrderOfDayOfWeekDropDownList;
        protected DropDownList MonthlyDayOfWeekDropDownList;
        protected Label MonthlyTheLable;
        protected DropDownList YearlyOrderOfDayOfWeekDropDownList;
        protected DropDownList YearlyDayOfWeekDropDownList;
        protected Label YearlyTheLable;
        protected DropDownList YearlyRangeMonthDropDownList;
        protected DropDownList YearlyRangeDaysDropDownList;
        protected Label YearlyStartLable;
        protected Label RuleNameLable;
        protected TextBox RuleNameTextBox;
        protected RequiredFieldValidator RuleNameValidator;
        protected Label RangeRecurrenceLable;
        protected Label StartDateLabel;
        protected DatePicker StartDateDatePicker;
        protected RequiredFieldValidator StartDateDatePickerRequiredValidator;
        protected Label EndDateLabel;
        protected DatePicker EndDateDatePicker;
        protected RequiredFieldValidator EndDateDatePickerRequiredValidator;
        protected Label InstructionLabel;
        protected RadioButtonList WorkingTimeRadioButtons;
        protected Label TimeLabel;
        protected Label StartLabel;
        protected TimePicker StartHourTimePicker;
        protected RequiredFieldValidator StartHourTimePickerRequiredValidator;
        protected Label EndLabel;
        protected TimePicker EndHourTimePicker;
        protected RequiredFieldValidator EndHourTimePickerRequiredValidator;
        protected Label RecurrencePatternLable;
        protected RadioButtonList RecurrencePatternRadioButtons;
        protected HtmlTableCell RecurrencePatternDetails;
        protected MultiView RecurrenceMultiView;
        protected Label DailyEveryLable;
        protected TextBox DailyNumberDaysTextBox;
        protected Label DaysLable;
        protected RequiredFieldValidator NumberDaysRequiredValidator;
        protected RegularExpressionValidator NumberDaysValidator;
        protected Label WeeklyEveryLable;
        protected TextBox WeeklyNumberWeeksTextBox;
        protected Label WeeksLable;
        protected RequiredFieldValidator NumberWeeksRequiredValidator;
        protected RegularExpressionValidator NumberWeeksValidator;
        protected CheckBoxList WeeklyDaysCheckBoxList;
        protected CustomValidator WeeklyDaysCheckBoxListRequired;
        protected RadioButton MonthlyDayOfMonthRadioButton;
        protected Label MonthlyDayLable;
        protected TextBox MonthlyNumberDaysTextBox;
        protected Label Monthly1OfEvetyLable;
        protected TextBox MonthlyNumberMonth1TextBox;
        protected Label Months1Lable;
        protected RequiredFieldValidator MonthlyNumberDaysRequiredValidator;
        protected RegularExpressionValidator MonthlyNumberDaysValidator;
        protected RegularExpressionValidator MonthlyNumberMonth1Validator;
        protected RequiredFieldValidator MonthlyNumberMonth1RequiredValidator;
        protected RadioButton MonthlyDayOfWeekOfMonthRadioButton;
        protected HtmlGenericControl MonthlyOrderDiv;
        protected Label Monthly2OfEvetyLable;
        protected TextBox MonthlyNumberMonth2TextBox;
        protected Label Months2Lable;
        protected RegularExpressionValidator MonthlyNumberMonth2Validator;
        protected RadioButton YearlyOnDateRadioButton;
        protected Label YearlyOnLable;
        protected TextBox YearlyOnDateTextBox;
        protected RequiredFieldValidator YearlyOnDateRequiredValidator;
        protected RegularExpressionValidator YearlyOnDateValidator;
        protected RadioButton YearlyDayOfWeekOfMonthRadioButton;
        protected HtmlGenericControl YearlyOrderDiv;
        protected Label YearlyOfEveryLable;
        protected DropDownList YearlyMonthDropDownList;
        protected RadioButton YearlyOnRangeDatesRadioButton;
        protected Label DatesLabel;
        protected HtmlGenericControl YearlyRangeDatesOrderDiv;
        protected Label numberDaysLabel;
        protected TextBox YearlyRangeOnDateTextBox;
        protected RequiredFieldValidator YearlyRangeDatesRequiredValidator;
        protected RegularExpressionValidator YearlyRangeDatesRegularExpressionValidator;
        protected RangeValidator YearlyRangeDatesRangeExpressionValidator;

        /// <summary>
        /// This is the rule being edited, kept in ViewState so it survives postbacks. Its concrete
        /// subclass decides which pattern branch Save and OnPreRender take. It must be non-null
        /// before Save runs or the pattern changes, since both read from it without a check.
        /// </summary>
        public RecurrenceRule Definition
        {
            get { return ViewState.Get<RecurrenceRule>("Definition"); }
            set { ViewState.Set("Definition", value); }
        }

        public Guid RecurrenceRuleId
        {
            get
            {
                return ViewState.Get<Guid>("RecurrenceRuleId");
            }
            set
            {
                ViewState.Set("RecurrenceRuleId", value);
            }
        }

        /// <summary>
        /// This value is copied into the options that Save writes back to the opener.
        /// </summary>
        public bool IsNew
        {
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set("IsNew", value); }
        }

        public bool HasChanges
        {
            get { return ViewState.Get<bool>("HasChanges", true); }
            private set { ViewState.Set("HasChanges", value); }
        }

        /// <summary>
        /// Becomes true once OnPreRender has filled the lists and loaded Definition. It is kept in
        /// ViewState so that one-time setup, and the swap of resource keys for text in the radio
        /// items, happen on the first render only.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        /// <summary>
        /// Copies the control values into Definition and returns the result to the dialog's opener.
        /// It does nothing when validation failed or when the start date is after the end date.
        /// </summary>
        public void Save()
        {

            // Reading Page.IsValid requires that page validation has already run for this request,
            // so Save belongs in a postback handler. Invalid input leaves Definition untouched.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                //add the dates to the rule

                var start = DateTime.Today;
                // An empty start picker falls back to today and an empty end picker to
                // DateTime.MaxValue, so a rule saved without an end date stays open-ended.
                var end = DateTime.MaxValue;

                if (StartDateDatePicker.SelectedDate.HasValue)
                {
                    start = StartDateDatePicker.SelectedDate.Value;
                }

                if (EndDateDatePicker.SelectedDate.HasValue)
                {
                    end = EndDateDatePicker.SelectedDate.Value;
                }


                // The check runs before anything is written, so a rejected range leaves Definition
                // as it was. For example, a start one day after the end shows the error and
                // returns.
                if (start > end)
                {
                    ShowError(DesignRs.CalendarTheStartDateShouldBeLessOrEqualThanEndDate);
                    return;
                }
                // Definition is changed in place from here on: first the dates, then the name,
                // times and pattern fields.
                Definition.StartDate = start;
                Definition.EndDate = end;

                //add the name and time
                Definition.Name = RuleNameTextBox.Text;

                // Index 0 is the non-working option. Times are cleared for the non-working
                // option, and an unset picker gives an empty string.
                if (WorkingTimeRadioButtons.SelectedIndex > 0)
                {
                    // TimeSpan.ToString gives the constant hh:mm:ss form; for example, nine thirty
                    // becomes 09:30:00, and that string goes into the string properties.
                    Definition.FromTimeString = StartHourTimePicker.SelectedTime.HasValue ? StartHourTimePicker.SelectedTime.Value.ToString() : string.Empty;
                    Definition.ToTimeString = EndHourTimePicker.SelectedTime.HasValue ? EndHourTimePicker.SelectedTime.Value.ToString() : string.Empty;
                }
                else
                {
                    // On reload, OnPreRender selects the working option only when
                    // rule.IsNonWorkingDay is false.
                    Definition.FromTime = TimeSpan.Zero;
                    Definition.ToTime = TimeSpan.Zero;
                }
                
                //add range pattern details
                if (Definition is DailyRecurrenceRule)
                {
                    // TryParse leaves 0 when the text is not a number, so bad text here gives an
                    // interval of 0. The monthly and yearly branches use int.Parse instead and
                    // throw on the same input.
                    int iNumDays = 0;
                    int.TryParse(DailyNumberDaysTextBox.Text, out iNumDays);
                    Definition.Interval = iNumDays;
                }

                if (Definition is WeeklyRecurrenceRule)
                {
                    int iNumWeeks = 0;
                    int.TryParse(WeeklyNumberWeeksTextBox.Text, out iNumWeeks);
                    Definition.Interval = iNumWeeks;
                    (Definition as WeeklyRecurrenceRule).RecurrenceRuleDays.Clear();
                    // The day set was just cleared, so days unticked since the last save are
                    // dropped. Each checkbox value is a DayOfWeek name written by
                    // FillWeeklyDaysCheckBoxList, so Enum.Parse maps it back; for example,
                    // "Monday" gives DayOfWeek.Monday.
                    foreach (ListItem item in WeeklyDaysCheckBoxList.Items)
                    {
                        if (item.Selected)
                        {
                            (Definition as WeeklyRecurrenceRule).RecurrenceRuleDays.Add((DayOfWeek)Enum.Parse(typeof(DayOfWeek), item.Value));
                        }
                    }
                }

                if (Definition is MonthlyRecurrenceRule)
                {

                    // Day-of-month mode stores the day and the interval. int.Parse throws on
                    // non-numeric text, so this branch depends on the validators having passed.
                    if (MonthlyDayOfMonthRadioButton.Checked)
                    {
                        (Definition as MonthlyRecurrenceRule).DayOfEveryMonth = int.Parse(MonthlyNumberDaysTextBox.Text);
                        Definition.Interval = int.Parse(MonthlyNumberMonth1TextBox.Text);
                    }
                    else
                    {
                        // Day-of-week mode stores DayOfEveryMonth as 0, and OnPreRender treats 0
                        // as the marker for this mode when the rule is loaded again. The list
                        // values are enum names written by the fill methods.
                        Definition.Interval = int.Parse(MonthlyNumberMonth2TextBox.Text);
                        (Definition as MonthlyRecurrenceRule).DayOfEveryMonth = 0;
                        (Definition as MonthlyRecurrenceRule).MonthlyRecurrenceInterval = (WeekOfMonth)Enum.Parse(typeof(WeekOfMonth), MonthlyOrderOfDayOfWeekDropDownList.SelectedValue);
                        (Definition as MonthlyRecurrenceRule).MonthlyRecurrenceDay = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), MonthlyDayOfWeekDropDownList.SelectedValue);
                    }
                }
                // On reload the three yearly options are told apart only by Interval and
                // DayInMonth: a non-zero Interval means on-date, a DayInMonth above 0 means date
                // range, and anything else means day-of-week-of-month. Each branch therefore
                // resets the fields the other options use. The range branch parses Duraion and
                // DayInMonth with short.Parse from the text box and the day list.
                if (Definition is YearlyRecurrenceRule)
                {
                    if (YearlyOnDateRadioButton.Checked)
                    {
                        // The on-date option stores its number in Interval and sets the other
                        // fields to fixed values. A number of 0 here would reload as a different
                        // option, since OnPreRender picks on-date only for a non-zero Interval.
                        Definition.Interval = int.Parse(YearlyOnDateTextBox.Text);
                        (Definition as YearlyRecurrenceRule).DayInMonth = 0;
                        (Definition as YearlyRecurrenceRule).Duraion = 0;
                        (Definition as YearlyRecurrenceRule).WeekInMonth = WeekOfMonth.First;
                        (Definition as YearlyRecurrenceRule).DayOfWeek = DayOfWeek.Sunday;
                        (Definition as YearlyRecurrenceRule).MonthInYear = MonthOfYear.June;
                    }
                    else if (YearlyDayOfWeekOfMonthRadioButton.Checked)
                    {
                        // Interval and DayInMonth are both zeroed so that the reload falls through
                        // to the day-of-week-of-month branch.
                        Definition.Interval = 0;
                        (Definition as YearlyRecurrenceRule).DayInMonth = 0;
                        (Definition as YearlyRecurrenceRule).Duraion = 0;
                        (Definition as YearlyRecurrenceRule).WeekInMonth = (WeekOfMonth)Enum.Parse(typeof(WeekOfMonth), YearlyOrderOfDayOfWeekDropDownList.SelectedValue);
                        (Definition as YearlyRecurrenceRule).DayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), YearlyDayOfWeekDropDownList.SelectedValue);
                        (Definition as YearlyRecurrenceRule).MonthInYear = (MonthOfYear)Enum.Parse(typeof(MonthOfYear), YearlyMonthDropDownList.SelectedValue);
                    }
                    else
                    {
                        //YearlyOnRangeDatesRadioButton
                            Definition.Interval = 0;
                            (Definition as YearlyRecurrenceRule).WeekInMonth = WeekOfMonth.First;
                            (Definition as YearlyRecurrenceRule).DayOfWeek = DayOfWeek.Sunday;
                            (Definition as YearlyRecurrenceRule).Duraion = short.Parse(YearlyRangeOnDateTextBox.Text);
                            (Definition as YearlyRecurrenceRule).MonthInYear = (MonthOfYear)Enum.Parse(typeof(MonthOfYear), YearlyRangeMonthDropDownList.SelectedValue);
                            (Definition as YearlyRecurrenceRule).DayInMonth = short.Parse(YearlyRangeDaysDropDownList.SelectedValue);
                    }   
                }
                // The rule is serialized twice: first on its own into a Base64 string held in
                // options.Object, then the whole options object into a second Base64 string that
                // becomes the dialog's return value.
                var options = new BusinessCalendarRecurrenceRuleWizardOptions(this);
                options.Id = Definition.Id;
                options.IsNew = IsNew;
                using (var ms = new MemoryStream())
                {
                    var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Serialize(ms, Definition);

                    ms.Flush();
                    ms.Position = 0;

                    options.Object = Convert.ToBase64String(ms.ToArray());
                }

                string result = string.Empty;

                using (var ms = new MemoryStream())
                {
                    var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Serialize(ms, options);

                    ms.Flush();
                    ms.Position = 0;

                    result = Convert.ToBase64String(ms.ToArray());
                }

                // Instead of the normal page, the response is a minimal HTML page. Its script
                // assigns the Base64 text, passed through JsUtil.EncloseJsValueString, to
                // window.returnValue and then calls top.closeDialog for this window.
                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                Response.Write(JsUtil.EncloseJsValueString(result));
                Response.Write("\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");
                // Response.End stops the request here, so none of the normal page render follows
                // the script. It does this by throwing ThreadAbortException, which the catch below
                // rethrows unchanged.
                Response.End();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Handlers are attached on every request because ASP.NET does not keep event subscriptions
        /// between postbacks. OnLoad is early enough, since change events for posted controls are
        /// raised after Load.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Add event handlers
            base.OnLoad(e);

            RecurrencePatternRadioButtons.SelectedIndexChanged += new EventHandler(RecurrencePatternRadioButtonsSelectedIndexChanged);
            WorkingTimeRadioButtons.SelectedIndexChanged += new EventHandler(WorkingTimeRadioButtonsSelectedIndexChanged);
            // Both monthly radios share one handler, and all three yearly radios share another,
            // because each handler reads the Checked state of the whole group rather than the
            // sender.
            MonthlyDayOfMonthRadioButton.CheckedChanged += new EventHandler(MonthlyDayRadioButtonCheckedChanged);
            MonthlyDayOfWeekOfMonthRadioButton.CheckedChanged += new EventHandler(MonthlyDayRadioButtonCheckedChanged);
            YearlyOnDateRadioButton.CheckedChanged += new EventHandler(YearlyDayRadioButtonCheckedChanged);
            YearlyDayOfWeekOfMonthRadioButton.CheckedChanged += new EventHandler(YearlyDayRadioButtonCheckedChanged);
            YearlyOnRangeDatesRadioButton.CheckedChanged += new EventHandler(YearlyDayRadioButtonCheckedChanged);
        }

        /// <summary>
        /// Builds the culture-dependent dropdowns and labels and adds them to the container divs
        /// from the markup. The IDs must stay the same on every request so that posted values and
        /// view state reach the same controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Add controls to the renderable hierarchy
            base.CreateChildControls();

            MonthlyTheLable = new Label();
            MonthlyTheLable.ID = "MonthlyTheLable";

            MonthlyOrderOfDayOfWeekDropDownList = new DropDownList();
            MonthlyOrderOfDayOfWeekDropDownList.ID = "MonthlyOrderOfDayOfWeekDropDownList";
            MonthlyOrderOfDayOfWeekDropDownList.SkinID = "DropDownListCustomSize";

            MonthlyDayOfWeekDropDownList = new DropDownList();
            MonthlyDayOfWeekDropDownList.ID = "MonthlyDayOfWeekDropDownList";
            MonthlyDayOfWeekDropDownList.SkinID = "DropDownListCustomSize";

            YearlyTheLable = new Label();
            YearlyTheLable.ID = "YearlyTheLable";
            YearlyStartLable = new Label();
            YearlyStartLable.ID = "YearlyStartLable";

            YearlyOrderOfDayOfWeekDropDownList = new DropDownList();
            YearlyOrderOfDayOfWeekDropDownList.ID = "YearlyOrderOfDayOfWeekDropDownList";
            YearlyOrderOfDayOfWeekDropDownList.SkinID = "DropDownListCustomSize";

            YearlyDayOfWeekDropDownList = new DropDownList();
            YearlyDayOfWeekDropDownList.ID = "YearlyDayOfWeekDropDownList";
            YearlyDayOfWeekDropDownList.SkinID = "DropDownListCustomSize";

            YearlyRangeMonthDropDownList = new DropDownList();
            // AutoPostBack makes a month change post back at once, so
            // OnYearlyRangeMonthDropDownListSelectedIndexChanged can rebuild the day list to the
            // new month's length.
            YearlyRangeMonthDropDownList.AutoPostBack = true;
            YearlyRangeMonthDropDownList.SelectedIndexChanged += OnYearlyRangeMonthDropDownListSelectedIndexChanged;
            YearlyRangeMonthDropDownList.ID = "YearlyDatesMonthDropDownList";
            YearlyRangeMonthDropDownList.SkinID = "DropDownListCustomSize";

            YearlyRangeDaysDropDownList = new DropDownList();
            YearlyRangeDaysDropDownList.ID = "YearlyDayOfMonthDropDownList";
            YearlyRangeDaysDropDownList.SkinID = "DropDownListCustomSize";

            // For the he-IL culture the pieces go in reverse order: day name, then label and
            // ordinal, and in the range row the day comes before the month. Other cultures get
            // label, ordinal, then day name, and the month comes before the day.
            if (GlobalizationInfo.Current.Culture.Name == "he-IL")
            {
                MonthlyOrderDiv.Controls.Add(MonthlyDayOfWeekDropDownList);
                MonthlyOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;&nbsp;" });
                MonthlyOrderDiv.Controls.Add(MonthlyTheLable);
                MonthlyOrderDiv.Controls.Add(MonthlyOrderOfDayOfWeekDropDownList);

                YearlyOrderDiv.Controls.Add(YearlyDayOfWeekDropDownList);
                YearlyOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;&nbsp;" });
                YearlyOrderDiv.Controls.Add(YearlyTheLable);
                YearlyOrderDiv.Controls.Add(YearlyOrderOfDayOfWeekDropDownList);

                YearlyRangeDatesOrderDiv.Controls.Add(YearlyStartLable);
                YearlyRangeDatesOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;" });
                YearlyRangeDatesOrderDiv.Controls.Add(YearlyRangeDaysDropDownList);
                YearlyRangeDatesOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;&nbsp;" });
                YearlyRangeDatesOrderDiv.Controls.Add(YearlyRangeMonthDropDownList);
            }
            else
            {
                MonthlyOrderDiv.Controls.Add(MonthlyTheLable);
                MonthlyOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;" });
                MonthlyOrderDiv.Controls.Add(MonthlyOrderOfDayOfWeekDropDownList);
                MonthlyOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;&nbsp;" });
                MonthlyOrderDiv.Controls.Add(MonthlyDayOfWeekDropDownList);

                YearlyOrderDiv.Controls.Add(YearlyTheLable);
                YearlyOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;" });
                YearlyOrderDiv.Controls.Add(YearlyOrderOfDayOfWeekDropDownList);
                YearlyOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;&nbsp;" });
                YearlyOrderDiv.Controls.Add(YearlyDayOfWeekDropDownList);

                YearlyRangeDatesOrderDiv.Controls.Add(YearlyStartLable);
                YearlyRangeDatesOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;" });
                YearlyRangeDatesOrderDiv.Controls.Add(YearlyRangeMonthDropDownList);
                YearlyRangeDatesOrderDiv.Controls.Add(new HtmlGenericControl("span") { InnerHtml = "&nbsp;&nbsp;" });
                YearlyRangeDatesOrderDiv.Controls.Add(YearlyRangeDaysDropDownList);
            }
        }

        /// <summary>
        /// Runs on every request. The first time, guarded by Initialized, it fills the lists and
        /// loads Definition into the controls; after that it only refreshes texts, the border side
        /// and the daily and weekly required validators.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            RecurrenceRule rule = Definition;

            if (!Initialized)
            {
                try
                {
                    // Every list is filled before any SelectedValue or item index is set below,
                    // since those need the items to be present. The three ShowMode calls that
                    // follow set the defaults (non-working, monthly by day, yearly on date), which
                    // the rule branches then override.
                    FillWeeklyDaysCheckBoxList();
                    FillMonthlyDayOfWeekDropDownList();
                    FillMonthlyOrderOfDayOfWeekDropDownList();
                    FillYearlyDayOfWeekDropDownList();
                    FillYearlyOrderOfDayOfWeekDropDownList();
                    FillYearlyMonthDropDownList();
                    FillYearlyRangeMonthDropDownList();
                    // FillDayOfMonthDropDownList reads the range month list, so it must follow
                    // FillYearlyRangeMonthDropDownList. With a freshly filled month list, the
                    // first month counts as selected, which sets the number of days.
                    FillDayOfMonthDropDownList();
                    SetWorkingTimeControlShowMode(false);
                    SetMonthlyControlShowMode(true);
                    SetYearlyControlShowMode(0);

                    // With no rule, the controls keep the defaults set above and the multiview
                    // keeps the index from the markup.
                    if (rule != null)
                    {
                        RuleNameTextBox.Text = rule.Name;

                        StartDateDatePicker.SelectedDate = rule.StartDate;
                        EndDateDatePicker.SelectedDate = rule.EndDate;
                        this.RegisterControlOnClient(EndDateDatePicker);

                        if (!rule.IsNonWorkingDay)
                        {
                            // Index 1 is the working option. Its pickers are re-enabled before the
                            // stored times are put in.
                            WorkingTimeRadioButtons.SelectedIndex = 1;
                            SetWorkingTimeControlShowMode(true);
                            StartHourTimePicker.SelectedTime = rule.FromTime;
                            EndHourTimePicker.SelectedTime = rule.ToTime;
                        }

                        if (rule is DailyRecurrenceRule)
                        {
                            RecurrencePatternRadioButtons.SelectedIndex = DailyIndex;
                            DailyNumberDaysTextBox.Text = rule.Interval.ToString();
                        }
                        if (rule is WeeklyRecurrenceRule)
                        {
                            RecurrencePatternRadioButtons.SelectedIndex = WeeklyIndex;
                            WeeklyNumberWeeksTextBox.Text = rule.Interval.ToString();
                            // Items[(int)item] works because the checkbox items were added in
                            // DayOfWeek order, Sunday at 0 through Saturday at 6, so each enum
                            // value equals its item index.
                            foreach (DayOfWeek item in ((WeeklyRecurrenceRule)rule).RecurrenceRuleDays)
                            {
                                WeeklyDaysCheckBoxList.Items[(int)item].Selected = true;
                            }
                        }
                        if (rule is MonthlyRecurrenceRule)
                        {
                            RecurrencePatternRadioButtons.SelectedIndex = MonthlyIndex;

                            // A non-zero DayOfEveryMonth marks the day-of-month option, matching
                            // Save, which writes 0 for the other option.
                            if (((MonthlyRecurrenceRule)rule).DayOfEveryMonth != 0)
                            {
                                MonthlyDayOfMonthRadioButton.Checked = true;
                                MonthlyNumberDaysTextBox.Text = ((MonthlyRecurrenceRule)rule).DayOfEveryMonth.ToString();
                                MonthlyNumberMonth1TextBox.Text = rule.Interval.ToString();
                            }
                            else
                            {
                                MonthlyDayOfMonthRadioButton.Checked = false;
                                MonthlyDayOfWeekOfMonthRadioButton.Checked = true;
                                MonthlyOrderOfDayOfWeekDropDownList.SelectedValue = ((MonthlyRecurrenceRule)rule).MonthlyRecurrenceInterval.ToString();
                                MonthlyDayOfWeekDropDownList.SelectedValue = ((MonthlyRecurrenceRule)rule).MonthlyRecurrenceDay.ToString();
                                MonthlyNumberMonth2TextBox.Text = ((MonthlyRecurrenceRule)rule).Interval.ToString();
                            }
                            // Enables either the text boxes or the dropdowns to match the radio
                            // just restored.
                            SetMonthlyControlShowMode(MonthlyDayOfMonthRadioButton.Checked);
                        }
                        if (rule is YearlyRecurrenceRule)
                        {
                            RecurrencePatternRadioButtons.SelectedIndex = YearlyIndex;

                            int displayIndex = 0;
                            // Mirrors Save: a non-zero Interval selects option 0 (on date), a
                            // DayInMonth above 0 selects option 2 (range), and anything else
                            // selects option 1. displayIndex carries the choice to
                            // SetYearlyControlShowMode.
                            if (rule.Interval != 0)
                            {
                                YearlyOnDateRadioButton.Checked = true;
                                YearlyDayOfWeekOfMonthRadioButton.Checked = false;
                                YearlyOnRangeDatesRadioButton.Checked = false;
                                YearlyOnDateTextBox.Text = rule.Interval.ToString();
                            }
                            else if (((YearlyRecurrenceRule)rule).DayInMonth > 0)//is range dates
                            {
                                displayIndex = 2;
                                YearlyOnRangeDatesRadioButton.Checked = true;
                                YearlyOnDateRadioButton.Checked = false;
                                YearlyDayOfWeekOfMonthRadioButton.Checked = false;
                                YearlyRangeOnDateTextBox.Text = ((YearlyRecurrenceRule)rule).Duraion.ToString();
                                // The month is set before FillDayOfMonthDropDownList runs, so the
                                // day list is rebuilt for that month before DayInMonth is matched
                                // against it.
                                YearlyRangeMonthDropDownList.TrySetSelectedValue(((YearlyRecurrenceRule)rule).MonthInYear.ToString());
                                FillDayOfMonthDropDownList();
                                YearlyRangeDaysDropDownList.TrySetSelectedValue(((YearlyRecurrenceRule)rule).DayInMonth.ToString());
                            }
                            else
                            {
                                displayIndex = 1;
                                YearlyOnRangeDatesRadioButton.Checked = false;
                                YearlyOnDateRadioButton.Checked = false;
                                YearlyDayOfWeekOfMonthRadioButton.Checked = true;
                                YearlyOrderOfDayOfWeekDropDownList.TrySetSelectedValue(((YearlyRecurrenceRule)rule).WeekInMonth.ToString());
                                YearlyDayOfWeekDropDownList.TrySetSelectedValue(((YearlyRecurrenceRule)rule).DayOfWeek.ToString());
                                YearlyMonthDropDownList.TrySetSelectedValue(((YearlyRecurrenceRule)rule).MonthInYear.ToString());
                            }
                            SetYearlyControlShowMode(displayIndex);
                        }
                        // Shows the view whose index equals the pattern just restored.
                        RecurrenceMultiView.ActiveViewIndex = RecurrencePatternRadioButtons.SelectedIndex;
                    }
                }
                finally
                {
                    // The radio item texts in the markup are resource keys. They are swapped for
                    // localized strings in finally, so the swap happens even if loading the rule
                    // throws. Initialized then stops a second lookup of text that is already
                    // localized.
                    foreach (ListItem item in WorkingTimeRadioButtons.Items)
                    {
                        item.Text = DesignRs.ResourceManager.GetString(item.Text);
                    }
                    foreach (ListItem item in RecurrencePatternRadioButtons.Items)
                    {
                        item.Text = DesignRs.ResourceManager.GetString(item.Text);
                    }
                    Initialized = true;
                }
            }

            SetText();

            // Draws the divider on the right edge for right-to-left cultures and on the left edge
            // otherwise.
            RecurrencePatternDetails.Style.Add("border-" + (GlobalizationInfo.Current.IsRightToLeft ? "right" : "left"), "solid 1px #E2E2E2");

            // Only the active view's required validators stay on, so empty boxes in hidden views
            // do not fail validation. The state set here takes effect when the next postback is
            // validated.
            NumberDaysRequiredValidator.Enabled = RecurrenceMultiView.ActiveViewIndex == DailyIndex;
            NumberWeeksRequiredValidator.Enabled = RecurrenceMultiView.ActiveViewIndex == WeeklyIndex;

            base.OnPreRender(e);
        }

        /// <summary>
        /// Switching pattern replaces Definition with a new rule of the matching subclass that
        /// keeps only the old Id. Every other pattern field starts from the new object's defaults;
        /// Save later refills the name, dates and times from the controls.
        /// </summary>
        protected void RecurrencePatternRadioButtonsSelectedIndexChanged(Object sender, EventArgs e)
        {
            RecurrenceMultiView.ActiveViewIndex = ((RadioButtonList)sender).SelectedIndex;

            RecurrenceRule rule = null;

            switch (((RadioButtonList)sender).SelectedIndex)
            {
                case DailyIndex:
                    rule = new DailyRecurrenceRule();
                    break;
                case WeeklyIndex:
                    rule = new WeeklyRecurrenceRule();
                    break;
                case MonthlyIndex:
                    rule = new MonthlyRecurrenceRule();
                    break;
                case YearlyIndex:
                    rule = new YearlyRecurrenceRule();
                    break;
            }
            // Copying the Id means the saved result still refers to the same rule.
            rule.Id = Definition.Id;
            Definition = rule;
        }

        protected void WorkingTimeRadioButtonsSelectedIndexChanged(Object sender, EventArgs e)
        {
            // Index 0 is the non-working option, so any later index enables the time pickers and
            // their validators.
            bool isShow = ((RadioButtonList)sender).SelectedIndex > 0;
            SetWorkingTimeControlShowMode(isShow);
        }

        protected void MonthlyDayRadioButtonCheckedChanged(Object sender, EventArgs e)
        {
            bool isShow = MonthlyDayOfMonthRadioButton.Checked;
            SetMonthlyControlShowMode(isShow);
        }

        protected void YearlyDayRadioButtonCheckedChanged(Object sender, EventArgs e)
        {
            // Maps the checked yearly radio to 0 (on date), 2 (range) or 1 (day of week of month);
            // when none is checked, the result is 1.
            int displayIndex = YearlyOnDateRadioButton.Checked ? 0 : YearlyOnRangeDatesRadioButton.Checked ? 2 : 1;
            SetYearlyControlShowMode(displayIndex);
        }

        protected void OnYearlyRangeMonthDropDownListSelectedIndexChanged(Object sender, EventArgs e)
        {
            FillDayOfMonthDropDownList();
        }

        /// <summary>
        /// The time controls and their required validators are switched together, so disabled
        /// pickers cannot make Page.IsValid false.
        /// </summary>
        private void SetWorkingTimeControlShowMode(bool isShow)
        {
            StartLabel.Enabled = isShow;
            StartHourTimePicker.Enabled = isShow;
            EndLabel.Enabled = isShow;
            EndHourTimePicker.Enabled = isShow;
            TimeLabel.Enabled = isShow;

            StartHourTimePickerRequiredValidator.Enabled = isShow;
            EndHourTimePickerRequiredValidator.Enabled = isShow;
        }

        /// <summary>
        /// Passing true enables the day-of-month inputs and their required validators and disables
        /// the day-of-week-of-month inputs; passing false does the opposite.
        /// </summary>
        private void SetMonthlyControlShowMode(bool isShow)
        {
            MonthlyOrderOfDayOfWeekDropDownList.Enabled = !isShow;
            MonthlyDayOfWeekDropDownList.Enabled = !isShow;
            MonthlyNumberMonth2TextBox.Enabled = !isShow;

            MonthlyNumberDaysTextBox.Enabled = isShow;
            MonthlyNumberMonth1TextBox.Enabled = isShow;
            MonthlyNumberDaysRequiredValidator.Enabled = isShow;
            MonthlyNumberMonth1RequiredValidator.Enabled = isShow;
        }

        /// <summary>
        /// Disables every yearly input and both yearly required validators, then re-enables the
        /// group for displayIndex: 0 turns on the on-date text box, 1 the three day-of-week
        /// dropdowns, and 2 the range month, day and duration inputs. Any other value leaves
        /// everything disabled.
        /// </summary>
        private void SetYearlyControlShowMode(int displayIndex)
        {
            YearlyOrderOfDayOfWeekDropDownList.Enabled = false;
            YearlyDayOfWeekDropDownList.Enabled = false;
            YearlyMonthDropDownList.Enabled = false;
            YearlyRangeMonthDropDownList.Enabled = false;
            YearlyRangeDaysDropDownList.Enabled = false;
            YearlyRangeOnDateTextBox.Enabled = false;
            YearlyOnDateTextBox.Enabled = false;
            YearlyOnDateRequiredValidator.Enabled = false;
            YearlyRangeDatesRequiredValidator.Enabled = false;

            switch (displayIndex)
            {
                case 0:
                    YearlyOnDateTextBox.Enabled = true;
                    YearlyOnDateRequiredValidator.Enabled = true;
                    break;
                case 1:
                    YearlyOrderOfDayOfWeekDropDownList.Enabled = true;
                    YearlyDayOfWeekDropDownList.Enabled = true;
                    YearlyMonthDropDownList.Enabled = true;
                    break;
                case 2:
                    YearlyRangeMonthDropDownList.Enabled = true;
                    YearlyRangeDaysDropDownList.Enabled = true;
                    YearlyRangeOnDateTextBox.Enabled = true;
                    YearlyRangeDatesRequiredValidator.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Each item shows the culture's shortest day name and holds the DayOfWeek name as its
        /// value. Enum.GetValues returns values in ascending order, which OnPreRender relies on
        /// when it indexes items by day.
        /// </summary>
        private void FillWeeklyDaysCheckBoxList()
        {
            WeeklyDaysCheckBoxList.Items.Clear();
            foreach (DayOfWeek item in Enum.GetValues(typeof(DayOfWeek)))
            {
                WeeklyDaysCheckBoxList.Items.Add(new ListItem(GlobalizationInfo.Current.DateTimeFormatInfo.GetShortestDayName(item), item.ToString()));
            }
        }

        /// <summary>
        /// Item texts come from resources keyed by each WeekOfMonth name. Each value is the name
        /// itself, which Save parses back with Enum.Parse.
        /// </summary>
        private void FillMonthlyOrderOfDayOfWeekDropDownList()
        {
            MonthlyOrderOfDayOfWeekDropDownList.Items.Clear();
            foreach (WeekOfMonth item in Enum.GetValues(typeof(WeekOfMonth)))
            {
                MonthlyOrderOfDayOfWeekDropDownList.Items.Add(new ListItem(DesignRs.ResourceManager.GetString((item).ToString()), item.ToString()));
            }
        }

        private void FillMonthlyDayOfWeekDropDownList()
        {
            MonthlyDayOfWeekDropDownList.Items.Clear();
            foreach (DayOfWeek item in Enum.GetValues(typeof(DayOfWeek)))
            {
                MonthlyDayOfWeekDropDownList.Items.Add(new ListItem(GlobalizationInfo.Current.DateTimeFormatInfo.GetDayName(item), item.ToString()));
            }
        }

        /// <summary>
        /// Rebuilds the range day list for the selected range month while trying to keep the day
        /// chosen before. The month value is an enum name parsed with the format MMMM under the
        /// invariant culture, so it must be an English month name; for example, "June" gives 6. The
        /// year passed to DaysInMonth is not a leap year, so February lists 28 days.
        /// </summary>
        private void FillDayOfMonthDropDownList()
        {
            string currentValue = YearlyRangeDaysDropDownList.SelectedValue;
            int month = (DateTime.ParseExact(YearlyRangeMonthDropDownList.SelectedValue, "MMMM", System.Globalization.CultureInfo.InvariantCulture)).Month;
            YearlyRangeDaysDropDownList.Items.Clear();
            for (int i = 0; i < DateTime.DaysInMonth(2015, month); i++)
            {
                YearlyRangeDaysDropDownList.Items.Add(new ListItem((i + 1).ToString(), (i + 1).ToString()));
            }
            // An empty current value means the list had no items yet, so the first day stays
            // selected. When TrySetSelectedValue cannot find the old day in the new month, the
            // last day is chosen: going from day 31 in January to April selects 30.
            if (currentValue != string.Empty)
            {
                if (!YearlyRangeDaysDropDownList.TrySetSelectedValue(currentValue))
                {
                    YearlyRangeDaysDropDownList.SelectedIndex = YearlyRangeDaysDropDownList.Items.Count - 1;
                }
            }
        }

        private void FillYearlyOrderOfDayOfWeekDropDownList()
        {
            YearlyOrderOfDayOfWeekDropDownList.Items.Clear();
            foreach (WeekOfMonth item in Enum.GetValues(typeof(WeekOfMonth)))
            {
                YearlyOrderOfDayOfWeekDropDownList.Items.Add(new ListItem(DesignRs.ResourceManager.GetString((item).ToString()), item.ToString()));
            }
        }

        private void FillYearlyDayOfWeekDropDownList()
        {
            YearlyDayOfWeekDropDownList.Items.Clear();
            foreach (DayOfWeek item in Enum.GetValues(typeof(DayOfWeek)))
            {
                YearlyDayOfWeekDropDownList.Items.Add(new ListItem(GlobalizationInfo.Current.DateTimeFormatInfo.GetDayName(item), item.ToString()));
            }
        }

        private void FillYearlyMonthDropDownList()
        {
            FillDropDownMonth(YearlyMonthDropDownList);
        }

        private void FillYearlyRangeMonthDropDownList()
        {
            FillDropDownMonth(YearlyRangeMonthDropDownList);
        }

        /// <summary>
        /// Each item shows the culture's month name for the enum's integer value and holds the enum
        /// name as its value. The enum values serve as the month numbers 1 to 12 that GetMonthName
        /// takes.
        /// </summary>
        private void FillDropDownMonth(DropDownList ddl)
        {
            ddl.Items.Clear();
            foreach (MonthOfYear item in Enum.GetValues(typeof(MonthOfYear)))
            {
                ddl.Items.Add(new ListItem(GlobalizationInfo.Current.DateTimeFormatInfo.GetMonthName((int)item), item.ToString()));
            }
        }

        /// <summary>
        /// Reports through the IUIService returned by GetService. Save uses this for the date-order
        /// check, which no validator covers.
        /// </summary>
        private void ShowError(string error)
        {
            GetService<IUIService>().ShowError(error);
        }

        private void ShowError(Exception error)
        {
            GetService<IUIService>().ShowError(error);
        }

        /// <summary>
        /// Called on every prerender, so label texts and validator messages always come from the
        /// current DesignRs resources. Several messages are built with string.Format, which inserts
        /// a lower-cased unit into NumberShouldBeNumber, such as the days text for the daily count.
        /// </summary>
        private void SetText()
        {
            RuleNameLable.Text = DesignRs.Name;
            InstructionLabel.Text = DesignRs.SetRuleAs;
            RuleNameValidator.ErrorMessage = DesignRs.RuleNameRequired;

            StartLabel.Text = DesignRs.Start + ":";
            EndLabel.Text = DesignRs.End + ":";

            RecurrencePatternLable.Text = DesignRs.RecurrencePattern;

            DailyEveryLable.Text = DesignRs.Every;
            NumberDaysValidator.ErrorMessage = string.Format(DesignRs.NumberShouldBeNumber, DesignRs.Days.ToLower());
            DaysLable.Text = DesignRs.Days;

            WeeklyEveryLable.Text = DesignRs.Every;
            WeeksLable.Text = DesignRs.Week_s_ + " " + DesignRs.On.ToLower() + ":";
            NumberWeeksValidator.ErrorMessage = string.Format(DesignRs.NumberShouldBeNumber, DesignRs.Weeks.ToLower());

            MonthlyDayLable.Text = DesignRs.TheDay;
            Monthly2OfEvetyLable.Text = Monthly1OfEvetyLable.Text = DesignRs.OfEvery;
            Months2Lable.Text = Months1Lable.Text = DesignRs.Month_s_;
            MonthlyTheLable.Text = DesignRs.OnThe;
            MonthlyNumberDaysValidator.ErrorMessage = string.Format(DesignRs.NumberShouldBeNumber, DesignRs.Days.ToLower());
            MonthlyNumberMonth1Validator.ErrorMessage = string.Format(DesignRs.NumberShouldBeNumber, DesignRs.Weeks.ToLower());
            MonthlyNumberMonth2Validator.ErrorMessage = string.Format(DesignRs.NumberShouldBeNumber, DesignRs.Weeks.ToLower());

            YearlyOnLable.Text = DesignRs.DayNumberOfYear;
            YearlyTheLable.Text = DesignRs.OnThe;
            YearlyOfEveryLable.Text = DesignRs.OfEvery;
            YearlyOnDateValidator.ErrorMessage = string.Format(DesignRs.NumberShouldBeNumber, DesignRs.Days.ToLower());

            YearlyRangeDatesRegularExpressionValidator.ErrorMessage = string.Format(DesignRs.NumberShouldBeNumber, DesignRs.Days.ToLower());
            YearlyRangeDatesRangeExpressionValidator.ErrorMessage = DesignRs.NumberDaysMustBetween;
            YearlyRangeDatesRequiredValidator.ErrorMessage = DesignRs.NumberOfDaysIsRequired;
            YearlyStartLable.Text = DesignRs.Start + ":";
            DatesLabel.Text = DesignRs.Dates + ":";
            numberDaysLabel.Text = DesignRs.NubmerOfDays + ":";

            RangeRecurrenceLable.Text = DesignRs.DateRange;
            StartDateLabel.Text = DesignRs.Start + ":";
            EndDateLabel.Text = DesignRs.End + ":";
            TimeLabel.Text = DesignRs.Time + ":";

            StartDateDatePickerRequiredValidator.ErrorMessage = DesignRs.StartDateIsRequired;
            EndDateDatePickerRequiredValidator.ErrorMessage = DesignRs.EndDateIsRequired;
            StartHourTimePickerRequiredValidator.ErrorMessage = DesignRs.StartTimeIsRequired;
            EndHourTimePickerRequiredValidator.ErrorMessage = DesignRs.EndTimeIsRequired;

            NumberDaysRequiredValidator.ErrorMessage = DesignRs.PleaseAddNumberOfDays;
            NumberWeeksRequiredValidator.ErrorMessage = DesignRs.PleaseAddNumberOfWeeks;
            MonthlyNumberDaysRequiredValidator.ErrorMessage = DesignRs.PleaseFillDayMonthly;
            MonthlyNumberMonth1RequiredValidator.ErrorMessage = DesignRs.PleaseFillMonthMonthly; 
            WeeklyDaysCheckBoxListRequired.ErrorMessage = DesignRs.MustChooseAtLeastOneDay;
            YearlyOnDateRequiredValidator.ErrorMessage = DesignRs.PleaseFillDayYearly;
        }
    }
}
