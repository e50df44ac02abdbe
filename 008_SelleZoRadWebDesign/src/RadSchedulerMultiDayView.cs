/*
 * A wizard page that edits the multi-day view settings of the RadScheduler being configured.
 * Initialize copies the view's current values into the combo boxes and check boxes, and Save
 * writes the chosen values back. Both reach the scheduler through RadSchedulerComponent, which
 * casts the page's Component, so Component must hold a RadScheduler before either is called. The
 * combo boxes offer fixed text choices built in InitializeComponent, and Save parses the time
 * choices with TimeSpan.Parse and the day count with int.Parse, so those lists must hold only text
 * those parsers accept. Each check box maps directly onto one boolean view property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// This class represents the multi day view of the Scheduler component
    /// </summary>
	public class RadSchedulerMultiDayView : WizardPage, IWizardPage
	{
		/// <summary>
		/// Container that owns toolTip1; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox headerDateFormat;
		private System.Windows.Forms.Label headerLabel;
		private System.Windows.Forms.Label allDayLabel;
		private System.Windows.Forms.ComboBox dayStart;
		private System.Windows.Forms.Label dayStartLabel;
		private System.Windows.Forms.ComboBox dayEnd;
		private System.Windows.Forms.Label dayEndLabel;
		private System.Windows.Forms.ComboBox workDayStart;
		private System.Windows.Forms.Label workDayStartLabel;
		private System.Windows.Forms.ComboBox workDayEnd;
		private System.Windows.Forms.Label workDayEndLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox enableExactTimeRendering;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox readOnly;
		private System.Windows.Forms.CheckBox showDateHeaders;
		private System.Windows.Forms.CheckBox showHiddenAppoitmentsIndicator;
		private System.Windows.Forms.CheckBox showHoursColumn;
		private System.Windows.Forms.CheckBox showResourceHeaders;
		private System.Windows.Forms.CheckBox userSelectable;
		private System.Windows.Forms.ComboBox numberOfDays;
		private System.Windows.Forms.ComboBox columnHeaderFormat;
		/// <summary>
		/// Created with components as its container, so it is disposed together with that
		/// container.
		/// </summary>
		private ToolTip toolTip1;
		private Label label4;

        /// <summary>
        /// Initialize an instance of RadScedulerMultiDayView
        /// </summary>
		public RadSchedulerMultiDayView()
		{
			// Creates every control that Initialize and Save read, so it must run before either of
			// them.
			InitializeComponent();
		}

        #region Protected Properties

        /// <summary>
        /// Gets the RadScheduler component that is manipulated by the Rad SchedulerWizard
        /// </summary>
        protected RadScheduler RadSchedulerComponent
		{
			get
			{
				// A Component that is not a RadScheduler throws InvalidCastException here; a null
				// Component returns null, and the caller's member access then throws
				// NullReferenceException.
				return (RadScheduler)Component;
			}
		}
        #endregion

        #region Private Methods

        #region IWizardPage Members

        /// <summary>
        /// Saves the settings in the RadSchedulerComponent
        /// </summary>
        public void Save()
		{
            // A null SelectedItem means nothing is chosen in that box, and the scheduler keeps its
            // current value for that setting.
            if (headerDateFormat.SelectedItem != null)
            {
                RadSchedulerComponent.MultiDayView.HeaderDateFormat = headerDateFormat.SelectedItem.ToString();
            }

            if (dayStart.SelectedItem != null)
            {
                // Each time entry is in hh:mm:ss form, so "06:00:00" parses to a span of six
                // hours.
                RadSchedulerComponent.MultiDayView.DayStartTime = TimeSpan.Parse(dayStart.SelectedItem.ToString());
            }

            if (dayEnd.SelectedItem != null)
            {
                RadSchedulerComponent.MultiDayView.DayEndTime = TimeSpan.Parse(dayEnd.SelectedItem.ToString());
            }

            if (workDayStart.SelectedItem != null)
            {
                RadSchedulerComponent.MultiDayView.WorkDayStartTime = TimeSpan.Parse(workDayStart.SelectedItem.ToString());
            }

            if (workDayEnd.SelectedItem != null)
            {
                RadSchedulerComponent.MultiDayView.WorkDayEndTime = TimeSpan.Parse(workDayEnd.SelectedItem.ToString());
            }

            if (columnHeaderFormat.SelectedItem != null)
            {
                RadSchedulerComponent.MultiDayView.ColumnHeaderDateFormat = columnHeaderFormat.SelectedItem.ToString();
            }

            RadSchedulerComponent.MultiDayView.EnableExactTimeRendering = enableExactTimeRendering.Checked;

            if (numberOfDays.SelectedItem != null)
            {
                // The list holds "1" to "5", so the parsed count is between 1 and 5; "5" gives 5.
                RadSchedulerComponent.MultiDayView.NumberOfDays = int.Parse(numberOfDays.SelectedItem.ToString());
            }

            RadSchedulerComponent.MultiDayView.ReadOnly = readOnly.Checked;
            RadSchedulerComponent.MultiDayView.ShowDateHeaders = showDateHeaders.Checked;
            RadSchedulerComponent.MultiDayView.ShowHiddenAppointmentsIndicator = showHiddenAppoitmentsIndicator.Checked;
            RadSchedulerComponent.MultiDayView.ShowHoursColumn = showHoursColumn.Checked;
            RadSchedulerComponent.MultiDayView.ShowResourceHeaders = showResourceHeaders.Checked;
            RadSchedulerComponent.MultiDayView.UserSelectable = userSelectable.Checked;
            RadSchedulerComponent.MultiDayView.EnableExactTimeRendering = enableExactTimeRendering.Checked;			
        }

        /// <summary>
        /// Initializes the controls with the values of the RadSchedulerComponent
        /// </summary>
        public void Initialize()
		{
            // IndexOf compares the stored format string with each item by equality. If it matches
            // none of them, the box keeps whatever selection it already had.
            if (headerDateFormat.Items.IndexOf(RadSchedulerComponent.MultiDayView.HeaderDateFormat) > -1)
            {
                headerDateFormat.SelectedIndex = headerDateFormat.Items.IndexOf(RadSchedulerComponent.MultiDayView.HeaderDateFormat);
            }

            // TimeSpan.ToString uses the hh:mm:ss form, so a value of eight hours becomes
            // "08:00:00" and matches that list entry exactly. A value with minutes or seconds that
            // are not on the list finds no match.
            if (dayStart.Items.IndexOf(RadSchedulerComponent.MultiDayView.DayStartTime.ToString()) > -1)
            {
                dayStart.SelectedIndex = dayStart.Items.IndexOf(RadSchedulerComponent.MultiDayView.DayStartTime.ToString());
            }

            if (dayEnd.Items.IndexOf(RadSchedulerComponent.MultiDayView.DayEndTime.ToString()) > -1)
            {
                dayEnd.SelectedIndex = dayEnd.Items.IndexOf(RadSchedulerComponent.MultiDayView.DayEndTime.ToString());
            }

            if (workDayStart.Items.IndexOf(RadSchedulerComponent.MultiDayView.WorkDayStartTime.ToString()) > -1)
            {
                workDayStart.SelectedIndex = workDayStart.Items.IndexOf(RadSchedulerComponent.MultiDayView.WorkDayStartTime.ToString());
            }
            else
            {
                // If the view's own value is not on the list, the box falls back to the
                // scheduler-wide work day start. When that value is also missing, IndexOf returns
                // -1, and setting SelectedIndex to -1 clears the selection, so Save then leaves
                // the property unchanged.
                workDayStart.SelectedIndex = workDayStart.Items.IndexOf(RadSchedulerComponent.WorkDayStartTime.ToString());
            }

            if (workDayEnd.Items.IndexOf(RadSchedulerComponent.MultiDayView.WorkDayEndTime.ToString()) > -1)
            {
                workDayEnd.SelectedIndex = workDayEnd.Items.IndexOf(RadSchedulerComponent.MultiDayView.WorkDayEndTime.ToString());
            }
            else
            {
                // Uses the same fallback as the work day start: the scheduler-wide end time, or a
                // cleared selection if that time is not on the list either.
                workDayEnd.SelectedIndex = workDayEnd.Items.IndexOf(RadSchedulerComponent.WorkDayEndTime.ToString());
            }

            if (columnHeaderFormat.Items.IndexOf(RadSchedulerComponent.MultiDayView.ColumnHeaderDateFormat) > -1)
            {
                columnHeaderFormat.SelectedIndex = columnHeaderFormat.Items.IndexOf(RadSchedulerComponent.MultiDayView.ColumnHeaderDateFormat);
            }

            enableExactTimeRendering.Checked = RadSchedulerComponent.MultiDayView.EnableExactTimeRendering;

            // NumberOfDays 5 becomes "5" and selects the last entry. A count outside 1 to 5
            // matches nothing and leaves the box as it was.
            if (numberOfDays.Items.IndexOf(RadSchedulerComponent.MultiDayView.NumberOfDays.ToString()) > -1)
            {
                numberOfDays.SelectedIndex = numberOfDays.Items.IndexOf(RadSchedulerComponent.MultiDayView.NumberOfDays.ToString());
            }

            // Check boxes need no list lookup; each state is copied straight from its boolean
            // property.
            readOnly.Checked = RadSchedulerComponent.MultiDayView.ReadOnly;
            showDateHeaders.Checked = RadSchedulerComponent.MultiDayView.ShowDateHeaders;
            showHiddenAppoitmentsIndicator.Checked = RadSchedulerComponent.MultiDayView.ShowHiddenAppointmentsIndicator;
            showHoursColumn.Checked = RadSchedulerComponent.MultiDayView.ShowHoursColumn;
            showResourceHeaders.Checked = RadSchedulerComponent.MultiDayView.ShowResourceHeaders;
            userSelectable.Checked = RadSchedulerComponent.MultiDayView.UserSelectable;
            enableExactTimeRendering.Checked = RadSchedulerComponent.MultiDayView.EnableExactTimeRendering;
        }	

		#endregion

		#region Protected methods
		
        /// <summary>
        /// Release the unmanaged and, optionally, the managed resources
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
		{
			// The container is only released on an explicit Dispose call. When disposing is false,
			// which is the finalizer path, it is skipped because other managed objects may already
			// be gone.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// The base call releases the page's own resources and, through Control, the child
			// controls added to Controls.
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.headerLabel = new System.Windows.Forms.Label();
            this.dayStartLabel = new System.Windows.Forms.Label();
            this.dayEndLabel = new System.Windows.Forms.Label();
            this.workDayStartLabel = new System.Windows.Forms.Label();
            this.workDayEndLabel = new System.Windows.Forms.Label();
            this.headerDateFormat = new System.Windows.Forms.ComboBox();
            this.dayStart = new System.Windows.Forms.ComboBox();
            this.dayEnd = new System.Windows.Forms.ComboBox();
            this.workDayStart = new System.Windows.Forms.ComboBox();
            this.workDayEnd = new System.Windows.Forms.ComboBox();
            this.allDayLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.enableExactTimeRendering = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.readOnly = new System.Windows.Forms.CheckBox();
            this.showDateHeaders = new System.Windows.Forms.CheckBox();
            this.showHiddenAppoitmentsIndicator = new System.Windows.Forms.CheckBox();
            this.showHoursColumn = new System.Windows.Forms.CheckBox();
            this.showResourceHeaders = new System.Windows.Forms.CheckBox();
            this.userSelectable = new System.Windows.Forms.CheckBox();
            this.numberOfDays = new System.Windows.Forms.ComboBox();
            this.columnHeaderFormat = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // headerLabel
            // 
            this.headerLabel.AutoSize = true;
            this.headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headerLabel.Location = new System.Drawing.Point(30, 170);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(116, 15);
            this.headerLabel.TabIndex = 0;
            this.headerLabel.Text = "Header date format:";
            // 
            // dayStartLabel
            // 
            this.dayStartLabel.AutoSize = true;
            this.dayStartLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dayStartLabel.Location = new System.Drawing.Point(30, 50);
            this.dayStartLabel.Name = "dayStartLabel";
            this.dayStartLabel.Size = new System.Drawing.Size(57, 15);
            this.dayStartLabel.TabIndex = 0;
            this.dayStartLabel.Text = "Day start:";
            // 
            // dayEndLabel
            // 
            this.dayEndLabel.AutoSize = true;
            this.dayEndLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dayEndLabel.Location = new System.Drawing.Point(30, 80);
            this.dayEndLabel.Name = "dayEndLabel";
            this.dayEndLabel.Size = new System.Drawing.Size(55, 15);
            this.dayEndLabel.TabIndex = 0;
            this.dayEndLabel.Text = "Day end:";
            // 
            // workDayStartLabel
            // 
            this.workDayStartLabel.AutoSize = true;
            this.workDayStartLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.workDayStartLabel.Location = new System.Drawing.Point(30, 110);
            this.workDayStartLabel.Name = "workDayStartLabel";
            this.workDayStartLabel.Size = new System.Drawing.Size(86, 15);
            this.workDayStartLabel.TabIndex = 0;
            this.workDayStartLabel.Text = "Work day start:";
            // 
            // workDayEndLabel
            // 
            this.workDayEndLabel.AutoSize = true;
            this.workDayEndLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.workDayEndLabel.Location = new System.Drawing.Point(30, 140);
            this.workDayEndLabel.Name = "workDayEndLabel";
            this.workDayEndLabel.Size = new System.Drawing.Size(84, 15);
            this.workDayEndLabel.TabIndex = 0;
            this.workDayEndLabel.Text = "Work day end:";
            // 
            // headerDateFormat
            // 
            this.headerDateFormat.Items.AddRange(new object[] {
            "d",
            "dd",
            "ddd-MM",
            "MMM-dd",
            "MM-dd-yy"});
            this.headerDateFormat.Location = new System.Drawing.Point(220, 167);
            this.headerDateFormat.Name = "headerDateFormat";
            this.headerDateFormat.Size = new System.Drawing.Size(70, 21);
            this.headerDateFormat.TabIndex = 0;
            this.toolTip1.SetToolTip(this.headerDateFormat, "Sets the mult-day header date format string - default value: \"d\".");
            // 
            // dayStart
            // 
            this.dayStart.Items.AddRange(new object[] {
            "06:00:00",
            "07:00:00",
            "08:00:00",
            "09:00:00"});
            this.dayStart.Location = new System.Drawing.Point(220, 47);
            this.dayStart.Name = "dayStart";
            this.dayStart.Size = new System.Drawing.Size(70, 21);
            this.dayStart.TabIndex = 5;
            this.toolTip1.SetToolTip(this.dayStart, "Sets the time used to denote the start of the day - default value: 08:00:00");
            // 
            // dayEnd
            // 
            this.dayEnd.Items.AddRange(new object[] {
            "15:00:00",
            "16:00:00",
            "17:00:00",
            "18:00:00"});
            this.dayEnd.Location = new System.Drawing.Point(220, 77);
            this.dayEnd.Name = "dayEnd";
            this.dayEnd.Size = new System.Drawing.Size(70, 21);
            this.dayEnd.TabIndex = 6;
            this.toolTip1.SetToolTip(this.dayEnd, "Sets the time used to denote the end of the day - default value: \"18:00:00\"");
            // 
            // workDayStart
            // 
            this.workDayStart.Items.AddRange(new object[] {
            "08:00:00",
            "09:00:00",
            "10:00:00",
            "11:00:00"});
            this.workDayStart.Location = new System.Drawing.Point(220, 107);
            this.workDayStart.Name = "workDayStart";
            this.workDayStart.Size = new System.Drawing.Size(70, 21);
            this.workDayStart.TabIndex = 7;
            this.toolTip1.SetToolTip(this.workDayStart, "Sets the time used to denote the start of the work day - default value: \"8:00\"");
            // 
            // workDayEnd
            // 
            this.workDayEnd.Items.AddRange(new object[] {
            "16:00:00",
            "17:00:00",
            "18:00:00"});
            this.workDayEnd.Location = new System.Drawing.Point(220, 137);
            this.workDayEnd.Name = "workDayEnd";
            this.workDayEnd.Size = new System.Drawing.Size(70, 21);
            this.workDayEnd.TabIndex = 8;
            this.toolTip1.SetToolTip(this.workDayEnd, "Sets the time used to denote the end of the work day - default value: \"17:00\".");
            // 
            // allDayLabel
            // 
            this.allDayLabel.Location = new System.Drawing.Point(0, 0);
            this.allDayLabel.Name = "allDayLabel";
            this.allDayLabel.Size = new System.Drawing.Size(100, 23);
            this.allDayLabel.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(30, 200);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 15);
            this.label1.TabIndex = 9;
            this.label1.Text = "Column header date format:";
            // 
            // enableExactTimeRendering
            // 
            this.enableExactTimeRendering.AutoSize = true;
            this.enableExactTimeRendering.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.enableExactTimeRendering.Location = new System.Drawing.Point(414, 230);
            this.enableExactTimeRendering.Name = "enableExactTimeRendering";
            this.enableExactTimeRendering.Size = new System.Drawing.Size(180, 19);
            this.enableExactTimeRendering.TabIndex = 10;
            this.enableExactTimeRendering.Text = "Enable exact time rendering";
            this.toolTip1.SetToolTip(this.enableExactTimeRendering, "Sets a value indicating whether the appointment start and end time should be rend" +
        "ered exactly.");
            this.enableExactTimeRendering.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(30, 230);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 15);
            this.label2.TabIndex = 11;
            this.label2.Text = "Number of days:";
            // 
            // readOnly
            // 
            this.readOnly.AutoSize = true;
            this.readOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.readOnly.Location = new System.Drawing.Point(414, 50);
            this.readOnly.Name = "readOnly";
            this.readOnly.Size = new System.Drawing.Size(81, 19);
            this.readOnly.TabIndex = 12;
            this.readOnly.Text = "Read only";
            this.toolTip1.SetToolTip(this.readOnly, "Sets a value indicating whether the view is in read-only mode.");
            this.readOnly.UseVisualStyleBackColor = true;
            // 
            // showDateHeaders
            // 
            this.showDateHeaders.AutoSize = true;
            this.showDateHeaders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showDateHeaders.Location = new System.Drawing.Point(414, 110);
            this.showDateHeaders.Name = "showDateHeaders";
            this.showDateHeaders.Size = new System.Drawing.Size(132, 19);
            this.showDateHeaders.TabIndex = 13;
            this.showDateHeaders.Text = "Show date headers";
            this.toolTip1.SetToolTip(this.showDateHeaders, "Controls the visibility of the date headers for the multiday view.");
            this.showDateHeaders.UseVisualStyleBackColor = true;
            // 
            // showHiddenAppoitmentsIndicator
            // 
            this.showHiddenAppoitmentsIndicator.AutoSize = true;
            this.showHiddenAppoitmentsIndicator.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showHiddenAppoitmentsIndicator.Location = new System.Drawing.Point(414, 200);
            this.showHiddenAppoitmentsIndicator.Name = "showHiddenAppoitmentsIndicator";
            this.showHiddenAppoitmentsIndicator.Size = new System.Drawing.Size(219, 19);
            this.showHiddenAppoitmentsIndicator.TabIndex = 14;
            this.showHiddenAppoitmentsIndicator.Text = "Show hidden appoitments indicator";
            this.toolTip1.SetToolTip(this.showHiddenAppoitmentsIndicator, "Sets a value indicating whether to render indicator for appointments that are not" +
        " visible when displaying only working hours, but will become visible when displa" +
        "ying the full day.");
            this.showHiddenAppoitmentsIndicator.UseVisualStyleBackColor = true;
            // 
            // showHoursColumn
            // 
            this.showHoursColumn.AutoSize = true;
            this.showHoursColumn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showHoursColumn.Location = new System.Drawing.Point(414, 170);
            this.showHoursColumn.Name = "showHoursColumn";
            this.showHoursColumn.Size = new System.Drawing.Size(135, 19);
            this.showHoursColumn.TabIndex = 15;
            this.showHoursColumn.Text = "Show hours column";
            this.toolTip1.SetToolTip(this.showHoursColumn, "Controls the visibility of the hours column.");
            this.showHoursColumn.UseVisualStyleBackColor = true;
            // 
            // showResourceHeaders
            // 
            this.showResourceHeaders.AutoSize = true;
            this.showResourceHeaders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showResourceHeaders.Location = new System.Drawing.Point(414, 140);
            this.showResourceHeaders.Name = "showResourceHeaders";
            this.showResourceHeaders.Size = new System.Drawing.Size(156, 19);
            this.showResourceHeaders.TabIndex = 16;
            this.showResourceHeaders.Text = "Show resource headers";
            this.toolTip1.SetToolTip(this.showResourceHeaders, "Controls the visibility of the resource headers for the multiday view.");
            this.showResourceHeaders.UseVisualStyleBackColor = true;
            // 
            // userSelectable
            // 
            this.userSelectable.AutoSize = true;
            this.userSelectable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userSelectable.Location = new System.Drawing.Point(414, 80);
            this.userSelectable.Name = "userSelectable";
            this.userSelectable.Size = new System.Drawing.Size(111, 19);
            this.userSelectable.TabIndex = 17;
            this.userSelectable.Text = "User selectable";
            this.toolTip1.SetToolTip(this.userSelectable, "Controls the visibility of the tab for the multiday view in the view chooser.");
            this.userSelectable.UseVisualStyleBackColor = true;
            // 
            // numberOfDays
            // 
            this.numberOfDays.FormattingEnabled = true;
            this.numberOfDays.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5"});
            this.numberOfDays.Location = new System.Drawing.Point(220, 227);
            this.numberOfDays.Name = "numberOfDays";
            this.numberOfDays.Size = new System.Drawing.Size(121, 21);
            this.numberOfDays.TabIndex = 18;
            this.toolTip1.SetToolTip(this.numberOfDays, "The number of visible days in multi-day view - default value: 5");
            // 
            // columnHeaderFormat
            // 
            this.columnHeaderFormat.FormattingEnabled = true;
            this.columnHeaderFormat.Items.AddRange(new object[] {
            "ddd, d",
            "d",
            "dd"});
            this.columnHeaderFormat.Location = new System.Drawing.Point(220, 197);
            this.columnHeaderFormat.Name = "columnHeaderFormat";
            this.columnHeaderFormat.Size = new System.Drawing.Size(121, 21);
            this.columnHeaderFormat.TabIndex = 19;
            this.toolTip1.SetToolTip(this.columnHeaderFormat, "Sets the multi-day header column date format string - default value: \"ddd, d\".");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(30, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 18);
            this.label4.TabIndex = 72;
            this.label4.Text = "MultiDay View";
            // 
            // RadSchedulerMultiDayView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.enableExactTimeRendering);
            this.Controls.Add(this.showHiddenAppoitmentsIndicator);
            this.Controls.Add(this.showHoursColumn);
            this.Controls.Add(this.showResourceHeaders);
            this.Controls.Add(this.userSelectable);
            this.Controls.Add(this.numberOfDays);
            this.Controls.Add(this.columnHeaderFormat);
            this.Controls.Add(this.showDateHeaders);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.readOnly);
            this.Controls.Add(this.workDayStartLabel);
            this.Controls.Add(this.dayStartLabel);
            this.Controls.Add(this.headerDateFormat);
            this.Controls.Add(this.workDayEndLabel);
            this.Controls.Add(this.dayEndLabel);
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.dayStart);
            this.Controls.Add(this.workDayStart);
            this.Controls.Add(this.workDayEnd);
            this.Controls.Add(this.dayEnd);
            this.Controls.Add(this.label2);
            this.Name = "RadSchedulerMultiDayView";
            this.Size = new System.Drawing.Size(900, 508);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#endregion		
	}
}
