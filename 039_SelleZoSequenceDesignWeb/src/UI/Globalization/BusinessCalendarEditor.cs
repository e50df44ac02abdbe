using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Design.Web.UI.Globalization
{
    /// <summary>
    /// Editor of one business calendar (the add and update pages of the calendars table): its name,
    /// description, first day of the week and the working time of each day of the week, one
    /// <see cref="BusinessCalendarWorkingTimeControl"/> a day. Its state lives in ViewState.
    /// </summary>
    public class BusinessCalendarEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        protected TextBox NameTextBox;

        protected TextBox DescriptionTextBox;

        protected DropDownList FirstDayOfWeekDropDownList;

        public override Guid SystemTableId
        {
            get { return BusinessCalendarSystemDefinitionObject.TableDataSourceGuid; }
        }

        protected override ITextControl ControlToValidateForSpecialCharacters
        {
            get { return NameTextBox; }
        }

        public BusinessCalendar Definition
        {
            get { return ViewState.Get<BusinessCalendar>("Definition"); }
            set { ViewState["Definition"] = value; }
        }

        /// <summary>The working-time controls of the days, found among the editor's controls.</summary>
        private BusinessCalendarWorkingTimeControl[] WorkingTimeControls
        {
            get { return FindWorkingTimeControls(this).ToArray(); }
        }

        private static System.Collections.Generic.IEnumerable<BusinessCalendarWorkingTimeControl> FindWorkingTimeControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                BusinessCalendarWorkingTimeControl workingTime = control as BusinessCalendarWorkingTimeControl;
                if (workingTime != null)
                {
                    yield return workingTime;
                }
                else
                {
                    foreach (BusinessCalendarWorkingTimeControl child in FindWorkingTimeControls(control))
                    {
                        yield return child;
                    }
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The controls are filled from the definition on the first request only; later the
            // posted values stand.
            if (!Page.IsPostBack && Definition != null)
            {
                BusinessCalendar calendar = Definition;
                NameTextBox.Text = calendar.Name;
                if (DescriptionTextBox != null)
                {
                    DescriptionTextBox.Text = calendar.Description;
                }
                if (FirstDayOfWeekDropDownList != null)
                {
                    FirstDayOfWeekDropDownList.SelectedValue = ((int)calendar.FirstDayOfWeek).ToString();
                }
                foreach (BusinessCalendarWorkingTimeControl control in WorkingTimeControls)
                {
                    WorkingDay day = calendar.WorkingDays == null ? null : calendar.WorkingDays[control.DayofWeek];
                    if (day != null)
                    {
                        control.IsWorkingDay = day.IsWorkingDay;
                        control.StartTime = day.FromTime;
                        control.EndTime = day.ToTime;
                    }
                }
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Takes the posted values into the definition and stores it: added when the calendars
        /// table has no calendar of its id yet, updated otherwise.
        /// </summary>
        public void Save()
        {
            if (!Page.IsValid)
            {
                return;
            }

            BusinessCalendar calendar = Definition;
            calendar.Name = NameTextBox.Text.Trim();
            if (DescriptionTextBox != null)
            {
                calendar.Description = DescriptionTextBox.Text;
            }
            if (FirstDayOfWeekDropDownList != null)
            {
                int firstDay;
                if (int.TryParse(FirstDayOfWeekDropDownList.SelectedValue, out firstDay))
                {
                    calendar.FirstDayOfWeek = (DayOfWeek)firstDay;
                }
            }
            BusinessCalendarWorkingTimeControl[] controls = WorkingTimeControls;
            if (controls.Length > 0)
            {
                WorkingDayCollection workingDays = new WorkingDayCollection();
                foreach (BusinessCalendarWorkingTimeControl control in controls)
                {
                    workingDays.Add(control.DayofWeek, control.StartTime, control.EndTime, control.IsWorkingDay);
                }
                calendar.WorkingDays = workingDays;
            }
            Definition = calendar;

            ISystemDefinitionObject definitionObject = calendar.ToSystemDefinitionObject();
            if (BusinessCalendar.GetCalendar(calendar.Id, this) == null)
            {
                AddSystemDefinitionObject(definitionObject);
            }
            else
            {
                UpdateSystemDefinitionObject(definitionObject);
            }
        }
    }
}
