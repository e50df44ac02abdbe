namespace SelleZo.Rad.Web.Design
{
    partial class RadSchedulerDayView
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.userSelectable = new System.Windows.Forms.CheckBox();
            this.showResourceHeaders = new System.Windows.Forms.CheckBox();
            this.showHoursColumn = new System.Windows.Forms.CheckBox();
            this.showHiddenAppoitmentIndicator = new System.Windows.Forms.CheckBox();
            this.readOnly = new System.Windows.Forms.CheckBox();
            this.enableExactTimeRendering = new System.Windows.Forms.CheckBox();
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
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // userSelectable
            // 
            this.userSelectable.AutoSize = true;
            this.userSelectable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userSelectable.Location = new System.Drawing.Point(30, 230);
            this.userSelectable.Name = "userSelectable";
            this.userSelectable.Size = new System.Drawing.Size(111, 19);
            this.userSelectable.TabIndex = 14;
            this.userSelectable.Text = "User selectable";
            this.toolTip1.SetToolTip(this.userSelectable, "Controls the visibility of the tab for the day view in the view chooser.");
            this.userSelectable.UseVisualStyleBackColor = true;
            // 
            // showResourceHeaders
            // 
            this.showResourceHeaders.AutoSize = true;
            this.showResourceHeaders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showResourceHeaders.Location = new System.Drawing.Point(30, 290);
            this.showResourceHeaders.Name = "showResourceHeaders";
            this.showResourceHeaders.Size = new System.Drawing.Size(156, 19);
            this.showResourceHeaders.TabIndex = 13;
            this.showResourceHeaders.Text = "Show resource headers";
            this.toolTip1.SetToolTip(this.showResourceHeaders, "Controls the visibility of the resource headers for the day view.");
            this.showResourceHeaders.UseVisualStyleBackColor = true;
            // 
            // showHoursColumn
            // 
            this.showHoursColumn.AutoSize = true;
            this.showHoursColumn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showHoursColumn.Location = new System.Drawing.Point(30, 260);
            this.showHoursColumn.Name = "showHoursColumn";
            this.showHoursColumn.Size = new System.Drawing.Size(135, 19);
            this.showHoursColumn.TabIndex = 12;
            this.showHoursColumn.Text = "Show hours column";
            this.toolTip1.SetToolTip(this.showHoursColumn, "Controls the visibility of the hours column.");
            this.showHoursColumn.UseVisualStyleBackColor = true;
            // 
            // showHiddenAppoitmentIndicator
            // 
            this.showHiddenAppoitmentIndicator.AutoSize = true;
            this.showHiddenAppoitmentIndicator.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showHiddenAppoitmentIndicator.Location = new System.Drawing.Point(30, 320);
            this.showHiddenAppoitmentIndicator.Name = "showHiddenAppoitmentIndicator";
            this.showHiddenAppoitmentIndicator.Size = new System.Drawing.Size(213, 19);
            this.showHiddenAppoitmentIndicator.TabIndex = 11;
            this.showHiddenAppoitmentIndicator.Text = "Show hidden appoitment indicator";
            this.toolTip1.SetToolTip(this.showHiddenAppoitmentIndicator, "Sets a value indicating whether to render indicator for appointments that are not visible\r\nwhen displaying only working hours, but will become visible when displaying the full day.");
            this.showHiddenAppoitmentIndicator.UseVisualStyleBackColor = true;
            // 
            // readOnly
            // 
            this.readOnly.AutoSize = true;
            this.readOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.readOnly.Location = new System.Drawing.Point(30, 200);
            this.readOnly.Name = "readOnly";
            this.readOnly.Size = new System.Drawing.Size(81, 19);
            this.readOnly.TabIndex = 10;
            this.readOnly.Text = "Read only";
            this.toolTip1.SetToolTip(this.readOnly, "Sets a value indicating whether the view is in read-only mode.");
            this.readOnly.UseVisualStyleBackColor = true;
            // 
            // enableExactTimeRendering
            // 
            this.enableExactTimeRendering.AutoSize = true;
            this.enableExactTimeRendering.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.enableExactTimeRendering.Location = new System.Drawing.Point(30, 350);
            this.enableExactTimeRendering.Name = "enableExactTimeRendering";
            this.enableExactTimeRendering.Size = new System.Drawing.Size(180, 19);
            this.enableExactTimeRendering.TabIndex = 9;
            this.enableExactTimeRendering.Text = "Enable exact time rendering";
            this.toolTip1.SetToolTip(this.enableExactTimeRendering, "Sets a value indicating whether the appointment start and end time should be rendered exactly.");
            this.enableExactTimeRendering.UseVisualStyleBackColor = true;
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
            this.headerDateFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headerDateFormat.Items.AddRange(new object[] {
            "D",
            "ddd-MM",
            "MMM-dd",
            "MM-dd-yy"});
            this.headerDateFormat.Location = new System.Drawing.Point(169, 167);
            this.headerDateFormat.Name = "headerDateFormat";
            this.headerDateFormat.Size = new System.Drawing.Size(74, 23);
            this.headerDateFormat.TabIndex = 0;
            this.toolTip1.SetToolTip(this.headerDateFormat, "Format string for the date in the day view header (e.g. \\\"D\\\", \\\"yyyy-MM-dd\\\"). Ddefault value:  D");
            this.headerDateFormat.Validating += new System.ComponentModel.CancelEventHandler(this.HeaderDateFormatValidating);
            // 
            // dayStart
            // 
            this.dayStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dayStart.Items.AddRange(new object[] {
            "06:00:00",
            "07:00:00",
            "08:00:00",
            "09:00:00"});
            this.dayStart.Location = new System.Drawing.Point(169, 47);
            this.dayStart.Name = "dayStart";
            this.dayStart.Size = new System.Drawing.Size(74, 23);
            this.dayStart.TabIndex = 5;
            this.toolTip1.SetToolTip(this.dayStart, "Sets the time used to denote the start of the day - default value: 08:00:00");
            // 
            // dayEnd
            // 
            this.dayEnd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dayEnd.Items.AddRange(new object[] {
            "15:00:00",
            "16:00:00",
            "17:00:00",
            "18:00:00"});
            this.dayEnd.Location = new System.Drawing.Point(169, 77);
            this.dayEnd.Name = "dayEnd";
            this.dayEnd.Size = new System.Drawing.Size(74, 23);
            this.dayEnd.TabIndex = 6;
            this.toolTip1.SetToolTip(this.dayEnd, "Sets the time used to denote the end of the day - default value:  18:00:00");
            // 
            // workDayStart
            // 
            this.workDayStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.workDayStart.Items.AddRange(new object[] {
            "08:00:00",
            "09:00:00",
            "10:00:00",
            "11:00:00"});
            this.workDayStart.Location = new System.Drawing.Point(169, 107);
            this.workDayStart.Name = "workDayStart";
            this.workDayStart.Size = new System.Drawing.Size(74, 23);
            this.workDayStart.TabIndex = 7;
            this.toolTip1.SetToolTip(this.workDayStart, "Sets the time used to denote the start of the work day - default value: 8:00");
            // 
            // workDayEnd
            // 
            this.workDayEnd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.workDayEnd.Items.AddRange(new object[] {
            "16:00:00",
            "17:00:00",
            "18:00:00"});
            this.workDayEnd.Location = new System.Drawing.Point(169, 137);
            this.workDayEnd.Name = "workDayEnd";
            this.workDayEnd.Size = new System.Drawing.Size(74, 23);
            this.workDayEnd.TabIndex = 8;
            this.toolTip1.SetToolTip(this.workDayEnd, "Sets the time used to denote the end of the work day  - default value: 17:00");
            // 
            // allDayLabel
            // 
            this.allDayLabel.Location = new System.Drawing.Point(0, 0);
            this.allDayLabel.Name = "allDayLabel";
            this.allDayLabel.Size = new System.Drawing.Size(100, 23);
            this.allDayLabel.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(30, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 18);
            this.label2.TabIndex = 69;
            this.label2.Text = "Day View";
            // 
            // RadSchedulerDayView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScroll = true;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.userSelectable);
            this.Controls.Add(this.showResourceHeaders);
            this.Controls.Add(this.showHoursColumn);
            this.Controls.Add(this.showHiddenAppoitmentIndicator);
            this.Controls.Add(this.readOnly);
            this.Controls.Add(this.enableExactTimeRendering);
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.dayStartLabel);
            this.Controls.Add(this.dayEndLabel);
            this.Controls.Add(this.workDayStartLabel);
            this.Controls.Add(this.workDayEndLabel);
            this.Controls.Add(this.headerDateFormat);
            this.Controls.Add(this.dayStart);
            this.Controls.Add(this.dayEnd);
            this.Controls.Add(this.workDayStart);
            this.Controls.Add(this.workDayEnd);
            this.Name = "RadSchedulerDayView";
            this.Size = new System.Drawing.Size(900, 508);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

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
        private System.Windows.Forms.CheckBox enableExactTimeRendering;
        private System.Windows.Forms.CheckBox readOnly;
        private System.Windows.Forms.CheckBox showHiddenAppoitmentIndicator;
        private System.Windows.Forms.CheckBox showHoursColumn;
        private System.Windows.Forms.CheckBox showResourceHeaders;
        private System.Windows.Forms.CheckBox userSelectable;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label2;
    }
}
