/*
 * Edits a job definition's schedule and execution settings. On the first load it copies the
 * definition's trigger into the form controls. Before each render it shows the panels and enables
 * the validators that match the current choices, and SaveTo builds a fresh trigger from the form.
 * The repeat dropdown decides the trigger's shape: a time unit gives a repeating start trigger,
 * "Custom" gives a daily, weekly or monthly trigger with a start time, and "None" gives a plain
 * start trigger. Activation and expiry use DateTime.MinValue and MaxValue to mean unset, both when
 * saving and when loading.
 */
namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    using System;
    using System.Linq;
    using System.Web.UI.HtmlControls;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Jobs;
    using SelleZo.Sequence.Jobs.Design;
    using SelleZo.Sequence;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;

    using TimeSpan = System.TimeSpan;
    using Label = System.Web.UI.WebControls.Label;
    using CheckBox = System.Web.UI.WebControls.CheckBox;
    
    public class JobDefinitionSettingsEditor : JobDefinitionDesignerView
    {
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        /// <summary>
        /// Holds "None", "Custom" or the numeric value of a TimerExpressionUnits member. Type and
        /// SaveTo both read it, so item values must keep that form.
        /// </summary>
        protected DropDownList RepeatJobTimeUnitDropDownList;
        protected Panel repeatJobPanel;
        protected NumericTextBox RepeatJobTextBox;
        protected Label RepeatJobTimeUnitLabel;

        protected Panel frequencyJobPanel;
        /// <summary>
        /// Values are the numeric form of FrequencyTrigger members, such as "1" for Weekly, which
        /// FrequencyType parses back.
        /// </summary>
        protected DropDownList FrequencyJobDropDownList;

        protected Panel frequencyDetailsJobPanel;
        protected Panel WeeklyPanel;
        protected ComboBox weeklyDaysPicker;

        protected Panel MonthlyPanel;
        protected ComboBox MonthlyMonthsPicker;
        protected ComboBox MonthlyDatesPicker;
        /// <summary>
        /// Its error message is rewritten on each run of MonthlyJobServerValidate to list the dates
        /// that don't exist.
        /// </summary>
        protected CustomValidator MonthlyJoValidator;

        /// <summary>
        /// Start time of the daily, weekly or monthly trigger; an empty picker is saved as
        /// TimeSpan.Zero.
        /// </summary>
        protected TimePicker randomDelayedTriggerTimePicker;

        protected CheckBox ActivateCheckbox;
        protected DateTimePicker ActivateDatetimepicker;
        protected RequiredFieldValidator rfvActivateDatetimepicker;

        protected CheckBox ExpireCheckbox;
        protected DateTimePicker ExpireDatetimepicker;
        protected RequiredFieldValidator rfvExpireDatetimepicker;

        /// <summary>
        /// Ends up enabled only while both date checkboxes are ticked; see EnableDisableBounds.
        /// </summary>
        protected CustomValidator cvActivateVsExpireDatetimepicker;

        protected DropDownList DelayJobStartDropdownlist;
        protected DropDownList StopJobDropdownlist;
        protected CheckBox jobInstanceStartModeChk;

        /// <summary>
        /// Kept in ViewState so OnLoad copies the definition into the controls only on the first
        /// load, and later postbacks keep what the user entered. Defaults to false.
        /// </summary>
        private bool Initialized
        {
            get { return this.ViewState.Get("Initialized", false); }
            set { this.ViewState.Set("Initialized", value); }
        }

        private enum FrequencyTrigger
        {
            Daily,
            Weekly,
            Monthly
        }

        private enum TriggerType
        {
            Repetition,
            Frequency,
            None
        }
        
        /// <summary>
        /// Maps the repeat dropdown to a trigger kind. Any value other than "Custom" or "None"
        /// counts as a repetition unit.
        /// </summary>
        private TriggerType Type
        {
            get
            {
                if (this.RepeatJobTimeUnitDropDownList.SelectedValue == "Custom")
                {
                    return TriggerType.Frequency;
                }
                else if (this.RepeatJobTimeUnitDropDownList.SelectedValue == "None")
                {
                    return TriggerType.None;
                }
                else
                {
                    return TriggerType.Repetition;
                }
            }
        }
        /// <summary>
        /// Enum.Parse accepts the numeric strings the dropdown holds, so "2" parses to Monthly. A
        /// value that is neither a member name nor a number throws.
        /// </summary>
        private FrequencyTrigger FrequencyType
        {
            get { return (FrequencyTrigger)Enum.Parse(typeof(FrequencyTrigger), this.FrequencyJobDropDownList.SelectedValue); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Cast with as, so a component that isn't a JobDefinition leaves the form at its
            // defaults.
            JobDefinition jobDef = this.Host.Designer.Component as JobDefinition;

            this.MonthlyMonthsPicker.EnableAjaxSkinRendering = true;
            this.MonthlyDatesPicker.EnableAjaxSkinRendering = true;
            this.weeklyDaysPicker.EnableAjaxSkinRendering = true;

            // The form is filled only once per view state. Initialized is set after this block
            // even when no definition was found.
            if(!this.Initialized && jobDef != null)
            {
                if (jobDef.InstanceStartMode == JobInstanceStartMode.StopExisting)
                {
                    jobInstanceStartModeChk.Checked = true;
                }
                // The limit's TimeSpan text, such as "01:00:00", is matched against item values;
                // this is the same form SaveTo parses back.
                this.StopJobDropdownlist.TrySetSelectedValue(jobDef.ExecutionTimeLimit.ToString());

                if (jobDef.Trigger != null)
                {
                    // MinValue is the unset marker SaveTo writes when activation is off, so any
                    // other start date ticks the checkbox.
                    if (jobDef.Trigger.StartBoundary != DateTime.MinValue)
                    {
                        this.ActivateCheckbox.Checked = true;
                        this.ActivateDatetimepicker.SelectedDate = jobDef.Trigger.StartBoundary;
                    }

                    // Both extremes count as no expiry; SaveTo writes MaxValue when the box is
                    // unticked or the picker is empty.
                    if (jobDef.Trigger.EndBoundary != DateTime.MaxValue && jobDef.Trigger.EndBoundary != DateTime.MinValue)
                    {
                        this.ExpireCheckbox.Checked = true;
                        this.ExpireDatetimepicker.SelectedDate = jobDef.Trigger.EndBoundary;
                    }

                    StartTrigger startTrigger = jobDef.Trigger as StartTrigger;
                    if (startTrigger != null)
                    {
                        // Default for a start trigger; it is replaced below when a repetition with
                        // a positive component exists.
                        this.RepeatJobTimeUnitDropDownList.SelectedValue = "None";
                        if (startTrigger.Repetition != null)
                        {
                            // Tests the interval's components, not its totals, and the first
                            // positive one sets the unit. 90 minutes has Minutes 30, so it shows
                            // as 90 minutes. 1 day 2 hours has Minutes 0 and Hours 2, so it shows
                            // as 26 hours. Exactly 2 days shows as 2 days. A zero interval matches
                            // none and stays "None".
                            if (startTrigger.Repetition.Interval.Minutes > 0)
                            {
                                this.RepeatJobTimeUnitDropDownList.SelectedValue = ((int)TimerExpressionUnits.Minutes).ToString();
                                this.RepeatJobTextBox.Value = startTrigger.Repetition.Interval.TotalMinutes;
                            }
                            else if (startTrigger.Repetition.Interval.Hours > 0)
                            {
                                this.RepeatJobTimeUnitDropDownList.SelectedValue = ((int)TimerExpressionUnits.Hours).ToString();
                                this.RepeatJobTextBox.Value = startTrigger.Repetition.Interval.TotalHours;
                            }
                            else if (startTrigger.Repetition.Interval.Days > 0)
                            {
                                this.RepeatJobTimeUnitDropDownList.SelectedValue = ((int)TimerExpressionUnits.Days).ToString();
                                this.RepeatJobTextBox.Value = startTrigger.Repetition.Interval.TotalDays;
                            }

                            // The delay is read back only when a repetition exists, which matches
                            // SaveTo setting Delay only for repeating triggers.
                            this.DelayJobStartDropdownlist.TrySetSelectedValue(startTrigger.Delay.ToString());
                        }
                    }

                    RandomDelayedTrigger randomDelayedTrigger = jobDef.Trigger as RandomDelayedTrigger;
                    if (randomDelayedTrigger != null)
                    {
                        // Any random-delayed trigger switches the form to the frequency panels;
                        // the subtype then picks daily, weekly or monthly.
                        this.RepeatJobTimeUnitDropDownList.SelectedValue = "Custom";

                        this.randomDelayedTriggerTimePicker.SelectedTime = randomDelayedTrigger.StartTime;

                        if (randomDelayedTrigger is DailyTrigger)
                        {
                            this.FrequencyJobDropDownList.SelectedValue = ((int)FrequencyTrigger.Daily).ToString();
                        }
                        else if (randomDelayedTrigger is WeeklyTrigger)
                        {
                            this.FrequencyJobDropDownList.SelectedValue = ((int)FrequencyTrigger.Weekly).ToString();
                            // The flags' text is kept in the tooltip and split on commas. Each
                            // trimmed name checks the item whose value equals it, and names with
                            // no matching item are skipped.
                            this.weeklyDaysPicker.ToolTip = ((WeeklyTrigger)randomDelayedTrigger).DaysOfWeek.ToString();
                            
                            foreach(string day in ((WeeklyTrigger)randomDelayedTrigger).DaysOfWeek.ToString().Split(','))
                            {
                                RadComboBoxItem item = this.weeklyDaysPicker.FindItemByValue(day.Trim());
                                if (item != null) item.Checked = true;
                            }
                        }
                        else if (randomDelayedTrigger is MonthlyTrigger)
                        {
                            this.FrequencyJobDropDownList.SelectedValue = ((int)FrequencyTrigger.Monthly).ToString();
                            // Same name matching as the weekly case, using the tooltip text just
                            // assigned as its source.
                            this.MonthlyDatesPicker.ToolTip = ((MonthlyTrigger)randomDelayedTrigger).DaysOfMonth.ToString();
                            foreach(string day in MonthlyDatesPicker.ToolTip.Split(','))
                            {
                                RadComboBoxItem item = MonthlyDatesPicker.FindItemByValue(day.Trim());
                                if (item != null) item.Checked = true;
                            }

                            this.MonthlyMonthsPicker.ToolTip = ((MonthlyTrigger)randomDelayedTrigger).MonthsOfYear.ToString();
                            // 4095 skips name matching and checks every item. The lambda assigns
                            // true and returns it, so All never stops early and visits each item.
                            if ((int)((MonthlyTrigger)randomDelayedTrigger).MonthsOfYear == 4095)
                            {
                                // All months
                                this.MonthlyMonthsPicker.Items.All(i => i.Checked = true);
                            }
                            else
                            {
                                foreach (string month in MonthlyMonthsPicker.ToolTip.Split(','))
                                {
                                    RadComboBoxItem item = MonthlyMonthsPicker.FindItemByValue(month.Trim());
                                    if (item != null) item.Checked = true;
                                }
                            }
                        }
                    }
                }
          }

            this.Initialized = true;
        }

        /// <summary>
        /// Runs after postback events, so visibility follows the latest dropdown and checkbox
        /// choices.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.RegisterControlOnClient(RepeatJobTimeUnitLabel);
            // Shows the chosen unit's text in lower case next to the number box.
            this.RepeatJobTimeUnitLabel.Text = this.RepeatJobTimeUnitDropDownList.SelectedItem.Text.ToLower();

            this.repeatJobPanel.Visible = this.Type == TriggerType.Repetition;
            this.frequencyJobPanel.Visible = this.frequencyDetailsJobPanel.Visible = this.Type == TriggerType.Frequency;

            // Frequency triggers take no start delay, so the list is disabled and reset to zero in
            // the TimeSpan form SaveTo parses.
            this.DelayJobStartDropdownlist.Enabled = (Type != TriggerType.Frequency);
            if (Type == TriggerType.Frequency)
            {
                this.DelayJobStartDropdownlist.SelectedValue = "00:00:00";
            }

            // Both detail panels are hidden first and at most one is shown again; Daily shows
            // neither.
            this.MonthlyPanel.Visible = this.WeeklyPanel.Visible = false;
            if (this.frequencyJobPanel.Visible)
            {
                if (this.FrequencyType == FrequencyTrigger.Weekly)
                {
                    this.WeeklyPanel.Visible = true;
                }
                if (this.FrequencyType == FrequencyTrigger.Monthly)
                {
                    this.MonthlyPanel.Visible = true;
                }
            }


            // Re-syncs the validators with the checkboxes on every render, because the
            // CheckedChanged handlers run only when a box changes.
            this.EnableDisableBounds();
        }

        /// <summary>
        /// Each branch assigns a new trigger object, so trigger settings this form doesn't show are
        /// not carried over from the old trigger.
        /// </summary>
        protected internal override void SaveTo(JobDefinition jobDefinition)
        {
            // Throws if the selected value isn't TimeSpan text.
            jobDefinition.ExecutionTimeLimit = System.TimeSpan.Parse(this.StopJobDropdownlist.SelectedValue);
            if (jobInstanceStartModeChk.Checked)
            {
                jobDefinition.InstanceStartMode = JobInstanceStartMode.StopExisting;
            }
            else
            {
                jobDefinition.InstanceStartMode = JobInstanceStartMode.Default;
            }

            if (this.Type == TriggerType.Frequency)
            {
                // Each case assigns a RandomDelayedTrigger subtype, which the casts after the
                // switch rely on. Those casts zero the random delay and turn an empty time picker
                // into midnight.
                switch (this.FrequencyType)
                {
                    case FrequencyTrigger.Daily:
                        jobDefinition.Trigger = new DailyTrigger();
                        break;
                    case FrequencyTrigger.Monthly:
                        jobDefinition.Trigger = new MonthlyTrigger();
                        var MonthlyTrigger = (MonthlyTrigger)jobDefinition.Trigger;

                        // The flags start at zero, and each checked item's value, parsed as a
                        // DaysOfMonth name or number, is OR-ed in. With nothing checked the field
                        // stays 0.
                        MonthlyTrigger.DaysOfMonth = 0;
                        foreach (RadComboBoxItem item in this.MonthlyDatesPicker.CheckedItems)
                        {
                            MonthlyTrigger.DaysOfMonth |= (DaysOfMonth)Enum.Parse(typeof(DaysOfMonth), item.Value);
                        }

                        // Same accumulation for months, from the months picker.
                        MonthlyTrigger.MonthsOfYear = 0;
                        foreach (RadComboBoxItem item in this.MonthlyMonthsPicker.CheckedItems)
                        {
                            MonthlyTrigger.MonthsOfYear |= (MonthsOfYear)Enum.Parse(typeof(MonthsOfYear), item.Value);
                        }
                        break;
                    case FrequencyTrigger.Weekly:
                        jobDefinition.Trigger = new WeeklyTrigger();
                        var weeklyTrigger = (WeeklyTrigger)jobDefinition.Trigger;
                        // Built the same way from the checked weekday items.
                        weeklyTrigger.DaysOfWeek = 0;
                        foreach (RadComboBoxItem item in this.weeklyDaysPicker.CheckedItems)
                        {
                            weeklyTrigger.DaysOfWeek |= (DaysOfWeek)Enum.Parse(typeof(DaysOfWeek), item.Value);
                        }
                        break;
                }

                ((RandomDelayedTrigger)jobDefinition.Trigger).RandomDelay = TimeSpan.Zero;
                ((RandomDelayedTrigger)jobDefinition.Trigger).StartTime = this.randomDelayedTriggerTimePicker.SelectedTime.HasValue ? this.randomDelayedTriggerTimePicker.SelectedTime.Value : System.TimeSpan.Zero;
            }
            else if(this.Type == TriggerType.Repetition)
            {
                // The dropdown's numeric text parses back to the unit; for example, the string of
                // (int)Hours gives Hours.
                TimerExpressionUnits unit = (TimerExpressionUnits)Enum.Parse(typeof(TimerExpressionUnits), this.RepeatJobTimeUnitDropDownList.SelectedValue);
                // The number is truncated to an int, so 2.7 becomes 2. An empty box gives 0, and
                // OnLoad later shows a zero interval as "None".
                int value = RepeatJobTextBox.Value.HasValue ? (int)RepeatJobTextBox.Value.Value : 0;
                jobDefinition.Trigger = new StartTrigger();
                jobDefinition.Trigger.Repetition = new RepetitionPattern();
                StartTrigger startTrigger = jobDefinition.Trigger as StartTrigger;
                if (startTrigger != null)
                {
                    // A unit other than minutes, hours or days leaves the interval as the new
                    // RepetitionPattern set it.
                    switch (unit)
                    {
                        case TimerExpressionUnits.Minutes:
                            startTrigger.Repetition.Interval = System.TimeSpan.FromMinutes(value);
                            break;
                        case TimerExpressionUnits.Hours:
                            startTrigger.Repetition.Interval = System.TimeSpan.FromHours(value);
                            break;
                        case TimerExpressionUnits.Days:
                            startTrigger.Repetition.Interval = System.TimeSpan.FromDays(value);
                            break;
                    }

                    // The delay list's value must be TimeSpan text or this throws.
                    startTrigger.Delay = System.TimeSpan.Parse(this.DelayJobStartDropdownlist.SelectedValue);
                }
            }
            else if (this.Type == TriggerType.None)
            {
                // No repetition is attached, so OnLoad reads this back as "None".
                jobDefinition.Trigger = new StartTrigger();
            }

            // An unticked box or an empty picker stores the MinValue marker, which OnLoad treats
            // as no activation date.
            if (this.ActivateCheckbox.Checked)
            {
                jobDefinition.Trigger.StartBoundary = this.ActivateDatetimepicker.SelectedDate.HasValue ? this.ActivateDatetimepicker.SelectedDate.Value : DateTime.MinValue;
            }
            else
            {
                jobDefinition.Trigger.StartBoundary = DateTime.MinValue;
            }

            // Likewise, MaxValue marks no expiry.
            if (this.ExpireCheckbox.Checked)
            {
                jobDefinition.Trigger.EndBoundary = this.ExpireDatetimepicker.SelectedDate.HasValue ? this.ExpireDatetimepicker.SelectedDate.Value : DateTime.MaxValue;
            }
            else
            {
                jobDefinition.Trigger.EndBoundary = DateTime.MaxValue;
            }
        }
        /// <summary>
        /// Returns null when the control isn't inside an IJobDefinitionEditor naming container.
        /// </summary>
        protected internal override IComponentDesignerHost Host
        {
            get
            {
                var editor = this.NamingContainer as IJobDefinitionEditor;
                return editor != null ? editor.Host : null;
            }
        }

        /// <summary>
        /// The compare validator turns on only if expiry is ticked too. Ticking fills the picker
        /// with the current server time, and unticking clears it.
        /// </summary>
        protected void ActivateCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (ActivateCheckbox.Checked)
            {
                rfvActivateDatetimepicker.Enabled = true;
                cvActivateVsExpireDatetimepicker.Enabled = this.ExpireCheckbox.Checked;
                ActivateDatetimepicker.Enabled = true;
                ActivateDatetimepicker.SelectedDate = DateTime.Now;
            }
            else
            {
                rfvActivateDatetimepicker.Enabled = false;
                cvActivateVsExpireDatetimepicker.Enabled = false;
                ActivateDatetimepicker.Enabled = false;
                ActivateDatetimepicker.Clear();
            }
        }

        /// <summary>
        /// Unlike activation, ticking expiry leaves the picker empty, so the required-field
        /// validator asks for a date.
        /// </summary>
        protected void ExpireCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (ExpireCheckbox.Checked)
            {
                rfvExpireDatetimepicker.Enabled = true;
                cvActivateVsExpireDatetimepicker.Enabled = this.ActivateCheckbox.Checked;
                ExpireDatetimepicker.Enabled = true;
            }
            else
            {
                rfvExpireDatetimepicker.Enabled = false;
                cvActivateVsExpireDatetimepicker.Enabled = false;
                ExpireDatetimepicker.Enabled = false;
                ExpireDatetimepicker.Clear();
            }
        }

        
        /// <summary>
        /// The second block overrides the compare validator setting from the first, so it ends up
        /// enabled only when both boxes are ticked. For example, activate on and expire off gives
        /// false from both blocks. Unlike the handlers, this sets no default date.
        /// </summary>
        private void EnableDisableBounds()
        {
            if (ActivateCheckbox.Checked)
            {
                rfvActivateDatetimepicker.Enabled = true;
                cvActivateVsExpireDatetimepicker.Enabled = this.ExpireCheckbox.Checked;
                ActivateDatetimepicker.Enabled = true;
            }
            else
            {
                rfvActivateDatetimepicker.Enabled = false;
                cvActivateVsExpireDatetimepicker.Enabled = false;
                ActivateDatetimepicker.Enabled = false;
                ActivateDatetimepicker.Clear();
            }

            if (ExpireCheckbox.Checked)
            {
                rfvExpireDatetimepicker.Enabled = true;
                cvActivateVsExpireDatetimepicker.Enabled = this.ActivateCheckbox.Checked;
                ExpireDatetimepicker.Enabled = true;
            }
            else
            {
                rfvExpireDatetimepicker.Enabled = false;
                cvActivateVsExpireDatetimepicker.Enabled = false;
                ExpireDatetimepicker.Enabled = false;
                ExpireDatetimepicker.Clear();
            }
        }

        /// <summary>
        /// This is a lifted comparison of nullable dates: if either picker is empty the result is
        /// false and validation fails. Equal dates pass.
        /// </summary>
        protected void cvActivateVsExpireDatetimepicker_ServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = (ActivateDatetimepicker.SelectedDate <= ExpireDatetimepicker.SelectedDate);
        }

        /// <summary>
        /// Reports each checked numeric day that doesn't exist in a checked month. IsValid is only
        /// ever set false here; otherwise it keeps the value it came in with.
        /// </summary>
        protected void MonthlyJobServerValidate(object source, ServerValidateEventArgs args)
        {
            var error = new System.Text.StringBuilder();
            error.Append("The following dates do not exist:\n");
            // Pairs every checked day with every checked month. For example, days 30 and 31
            // against February and April add three lines: 30 and 31 of February, and 31 of April.
            foreach(RadComboBoxItem dateItem in MonthlyDatesPicker.CheckedItems)
            {
                // Day numbers come from the item text, not its value.
                int day;
                // non numeric option, like Last day of month
                if (!int.TryParse(dateItem.Text, out day))
                    continue;
                // check each selected month
                foreach(RadComboBoxItem monthItem in this.MonthlyMonthsPicker.CheckedItems)
                {
                    // Month values are English month names, so they are parsed in the invariant culture.
                    var month = System.DateTime.ParseExact(monthItem.Value, "MMMM", System.Globalization.CultureInfo.InvariantCulture).Month;
                    // validate also against leap year non existent days
                    if (DateTime.DaysInMonth(2015, month) < day)
                    {
                        // For day 31 in April, DaysInMonth returns 30, which is below 31, so "-31
                        // of April" is added. 2015 is not a leap year, so day 29 in February is
                        // flagged as well.
                        error.AppendFormat("-{0} of {1}\n", day, monthItem.Value);
                        args.IsValid = false;
                    }
                }
            }
            error.Append("\nPlease change the date numbers, to existing dates.");
            // The message is assigned even when all dates exist; it is shown only when IsValid was
            // set false.
            this.MonthlyJoValidator.ErrorMessage = error.ToString();

        }
    }
}
