namespace SelleZo.Rad.Web.Design
{
    partial class RadSchedulerAgendaView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dateColumnWidthLabel = new System.Windows.Forms.Label();
            this.timeColumnWidthLabel = new System.Windows.Forms.Label();
            this.resourceColumnWidthLabel = new System.Windows.Forms.Label();
            this.allDayLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.readOnly = new System.Windows.Forms.CheckBox();
            this.showDateHeaders = new System.Windows.Forms.CheckBox();
            this.showColumnHeaders = new System.Windows.Forms.CheckBox();
            this.showResourceHeaders = new System.Windows.Forms.CheckBox();
            this.userSelectable = new System.Windows.Forms.CheckBox();
            this.numberOfDays = new System.Windows.Forms.ComboBox();
            this.resourceMarkerType = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.label4 = new System.Windows.Forms.Label();
            this.dateColumnWidth = new System.Windows.Forms.TextBox();
            this.timeColumnWidth = new System.Windows.Forms.TextBox();
            this.resourceColumnWidth = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // dateColumnWidthLabel
            // 
            this.dateColumnWidthLabel.AutoSize = true;
            this.dateColumnWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dateColumnWidthLabel.Location = new System.Drawing.Point(30, 50);
            this.dateColumnWidthLabel.Name = "dateColumnWidthLabel";
            this.dateColumnWidthLabel.Size = new System.Drawing.Size(112, 15);
            this.dateColumnWidthLabel.TabIndex = 0;
            this.dateColumnWidthLabel.Text = "Date column width:";
            // 
            // timeColumnWidthLabel
            // 
            this.timeColumnWidthLabel.AutoSize = true;
            this.timeColumnWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timeColumnWidthLabel.Location = new System.Drawing.Point(30, 80);
            this.timeColumnWidthLabel.Name = "timeColumnWidthLabel";
            this.timeColumnWidthLabel.Size = new System.Drawing.Size(114, 15);
            this.timeColumnWidthLabel.TabIndex = 0;
            this.timeColumnWidthLabel.Text = "Time column width:";
            // 
            // resourceColumnWidthLabel
            // 
            this.resourceColumnWidthLabel.AutoSize = true;
            this.resourceColumnWidthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resourceColumnWidthLabel.Location = new System.Drawing.Point(30, 110);
            this.resourceColumnWidthLabel.Name = "resourceColumnWidthLabel";
            this.resourceColumnWidthLabel.Size = new System.Drawing.Size(139, 15);
            this.resourceColumnWidthLabel.TabIndex = 0;
            this.resourceColumnWidthLabel.Text = "Resource column width:";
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
            this.label1.Location = new System.Drawing.Point(30, 140);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 15);
            this.label1.TabIndex = 9;
            this.label1.Text = "Resource marker type:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(30, 170);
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
            // showColumnHeaders
            // 
            this.showColumnHeaders.AutoSize = true;
            this.showColumnHeaders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showColumnHeaders.Location = new System.Drawing.Point(414, 170);
            this.showColumnHeaders.Name = "showColumnHeaders";
            this.showColumnHeaders.Size = new System.Drawing.Size(149, 19);
            this.showColumnHeaders.TabIndex = 15;
            this.showColumnHeaders.Text = "Show column headers";
            this.toolTip1.SetToolTip(this.showColumnHeaders, "Controls the visibility of the column headers.");
            this.showColumnHeaders.UseVisualStyleBackColor = true;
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
            "5",
            "7"});
            this.numberOfDays.Location = new System.Drawing.Point(220, 170);
            this.numberOfDays.Name = "numberOfDays";
            this.numberOfDays.Size = new System.Drawing.Size(121, 21);
            this.numberOfDays.TabIndex = 18;
            this.toolTip1.SetToolTip(this.numberOfDays, "The number of visible days in agenda view - default value: 7");
            // 
            // resourceMarkerType
            // 
            this.resourceMarkerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resourceMarkerType.FormattingEnabled = true;
            this.resourceMarkerType.Items.AddRange(new object[] {
            "None",
            "Block",
            "Bar"});
            this.resourceMarkerType.Location = new System.Drawing.Point(220, 140);
            this.resourceMarkerType.Name = "resourceMarkerType";
            this.resourceMarkerType.Size = new System.Drawing.Size(121, 21);
            this.resourceMarkerType.TabIndex = 19;
            this.toolTip1.SetToolTip(this.resourceMarkerType, "Sets the type of the resource marker icon - default value: \"None\".");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(30, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(92, 18);
            this.label4.TabIndex = 72;
            this.label4.Text = "Agenda View";
            // 
            // dateColumnWidth
            // 
            this.dateColumnWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dateColumnWidth.Location = new System.Drawing.Point(220, 47);
            this.dateColumnWidth.Name = "dateColumnWidth";
            this.dateColumnWidth.Size = new System.Drawing.Size(100, 21);
            this.dateColumnWidth.TabIndex = 73;
            this.toolTip1.SetToolTip(this.dateColumnWidth, "Sets the Date column width.");
            // 
            // timeColumnWidth
            // 
            this.timeColumnWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timeColumnWidth.Location = new System.Drawing.Point(220, 77);
            this.timeColumnWidth.Name = "timeColumnWidth";
            this.timeColumnWidth.Size = new System.Drawing.Size(100, 21);
            this.timeColumnWidth.TabIndex = 74;
            this.toolTip1.SetToolTip(this.timeColumnWidth, "Sets the Time column width.");
            // 
            // resourceColumnWidth
            // 
            this.resourceColumnWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resourceColumnWidth.Location = new System.Drawing.Point(220, 107);
            this.resourceColumnWidth.Name = "resourceColumnWidth";
            this.resourceColumnWidth.Size = new System.Drawing.Size(100, 21);
            this.resourceColumnWidth.TabIndex = 75;
            this.toolTip1.SetToolTip(this.resourceColumnWidth, "Sets the Resource column width.");
            // 
            // RadSchedulerAgendaView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.resourceColumnWidth);
            this.Controls.Add(this.timeColumnWidth);
            this.Controls.Add(this.dateColumnWidth);
            this.Controls.Add(this.showColumnHeaders);
            this.Controls.Add(this.showResourceHeaders);
            this.Controls.Add(this.userSelectable);
            this.Controls.Add(this.numberOfDays);
            this.Controls.Add(this.resourceMarkerType);
            this.Controls.Add(this.showDateHeaders);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.readOnly);
            this.Controls.Add(this.resourceColumnWidthLabel);
            this.Controls.Add(this.dateColumnWidthLabel);
            this.Controls.Add(this.timeColumnWidthLabel);
            this.Controls.Add(this.label2);
            this.Name = "RadSchedulerAgendaView";
            this.Size = new System.Drawing.Size(900, 508);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label allDayLabel;
        private System.Windows.Forms.Label dateColumnWidthLabel;
        private System.Windows.Forms.Label timeColumnWidthLabel;
        private System.Windows.Forms.Label resourceColumnWidthLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox readOnly;
        private System.Windows.Forms.CheckBox showDateHeaders;
        private System.Windows.Forms.CheckBox showColumnHeaders;
        private System.Windows.Forms.CheckBox showResourceHeaders;
        private System.Windows.Forms.CheckBox userSelectable;
        private System.Windows.Forms.ComboBox numberOfDays;
        private System.Windows.Forms.ComboBox resourceMarkerType;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox dateColumnWidth;
        private System.Windows.Forms.TextBox timeColumnWidth;
        private System.Windows.Forms.TextBox resourceColumnWidth;
    }
}
