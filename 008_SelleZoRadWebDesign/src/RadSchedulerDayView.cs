/*
 * Moves the day-view settings of a scheduler component to and from the controls on this wizard
 * page. Initialize copies the component's current values into the controls, and Save writes the
 * controls back to the component. Both methods reach the component through RadSchedulerComponent,
 * so a component must be attached to the page before either is called. While the user edits, the
 * header date format is checked by formatting a sample date.
 */
using System;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadSchedulerDayView : WizardPage, IWizardPage
    {
        public RadSchedulerDayView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An explicit cast of the base page's Component, so it throws InvalidCastException if that
        /// object is not a RadScheduler.
        /// </summary>
        protected Rad.Web.UI.RadScheduler RadSchedulerComponent
        {
            get
            {
                return (Rad.Web.UI.RadScheduler)Component;
            }
        }

        /// <summary>
        /// A combo box is written back only when it has a selected item. With no selection, the
        /// component keeps its current value.
        /// </summary>
        public void Save()
        {
            if (headerDateFormat.SelectedItem != null)
            {
                this.RadSchedulerComponent.DayView.HeaderDateFormat = headerDateFormat.SelectedItem.ToString();
            }

            if (dayStart.SelectedItem != null)
            {
                // The preset items are "hh:mm:ss" strings, so "06:00:00" parses to a six-hour
                // TimeSpan.
                this.RadSchedulerComponent.DayView.DayStartTime = TimeSpan.Parse(dayStart.SelectedItem.ToString());
            }

            if (dayEnd.SelectedItem != null)
            {
                this.RadSchedulerComponent.DayView.DayEndTime = TimeSpan.Parse(dayEnd.SelectedItem.ToString());
            }

            if (workDayStart.SelectedItem != null)
            {
                this.RadSchedulerComponent.DayView.WorkDayStartTime = TimeSpan.Parse(workDayStart.SelectedItem.ToString());
            }

            if (workDayEnd.SelectedItem != null)
            {
                this.RadSchedulerComponent.DayView.WorkDayEndTime = TimeSpan.Parse(workDayEnd.SelectedItem.ToString());
            }

            // The check boxes have no unset state, so each one always overwrites its component
            // property.
            this.RadSchedulerComponent.DayView.EnableExactTimeRendering = enableExactTimeRendering.Checked;

            this.RadSchedulerComponent.DayView.ReadOnly = readOnly.Checked;

            this.RadSchedulerComponent.DayView.ShowHiddenAppointmentsIndicator = showHiddenAppoitmentIndicator.Checked;

            this.RadSchedulerComponent.DayView.ShowHoursColumn = showHoursColumn.Checked;

            this.RadSchedulerComponent.DayView.ShowResourceHeaders = showResourceHeaders.Checked;

            this.RadSchedulerComponent.DayView.UserSelectable = userSelectable.Checked;
        }

        /// <summary>
        /// Selects the list entry matching each current value. A value not in the list leaves that
        /// combo unselected, so a later Save skips it.
        /// </summary>
        public void Initialize()
        {
            if (headerDateFormat.Items.IndexOf(this.RadSchedulerComponent.DayView.HeaderDateFormat) > -1)
            {
                headerDateFormat.SelectedIndex = headerDateFormat.Items.IndexOf(this.RadSchedulerComponent.DayView.HeaderDateFormat);
            }

            // TimeSpan.ToString() gives "hh:mm:ss", so eight hours becomes "08:00:00" and matches
            // the preset item exactly.
            if (dayStart.Items.IndexOf(this.RadSchedulerComponent.DayView.DayStartTime.ToString()) > -1)
            {
                dayStart.SelectedIndex = dayStart.Items.IndexOf(this.RadSchedulerComponent.DayView.DayStartTime.ToString());
            }

            if (dayEnd.Items.IndexOf(this.RadSchedulerComponent.DayView.DayEndTime.ToString()) > -1)
            {
                dayEnd.SelectedIndex = dayEnd.Items.IndexOf(this.RadSchedulerComponent.DayView.DayEndTime.ToString());
            }

            if (workDayStart.Items.IndexOf(this.RadSchedulerComponent.DayView.WorkDayStartTime.ToString()) > -1)
            {
                workDayStart.SelectedIndex = workDayStart.Items.IndexOf(this.RadSchedulerComponent.DayView.WorkDayStartTime.ToString());
            }

            if (workDayEnd.Items.IndexOf(this.RadSchedulerComponent.DayView.WorkDayEndTime.ToString()) > -1)
            {
                workDayEnd.SelectedIndex = workDayEnd.Items.IndexOf(this.RadSchedulerComponent.DayView.WorkDayEndTime.ToString());
            }

            enableExactTimeRendering.Checked = this.RadSchedulerComponent.DayView.EnableExactTimeRendering;

            readOnly.Checked = this.RadSchedulerComponent.DayView.ReadOnly;

            showHiddenAppoitmentIndicator.Checked = this.RadSchedulerComponent.DayView.ShowHiddenAppointmentsIndicator;

            showHoursColumn.Checked = this.RadSchedulerComponent.DayView.ShowHoursColumn;

            showResourceHeaders.Checked = this.RadSchedulerComponent.DayView.ShowResourceHeaders;

            userSelectable.Checked = this.RadSchedulerComponent.DayView.UserSelectable;
        }

        private void HeaderDateFormatValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The result is discarded. This call only checks whether the format string is
                // accepted for the component's culture.
                this.RadSchedulerComponent.SelectedDate.ToString(headerDateFormat.Text, this.RadSchedulerComponent.Culture);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Cancelling the Validating event keeps focus in the combo box until a usable
                // format is entered.
                e.Cancel = true;
            }
        }
    }
}
