namespace SelleZo.Rad.Web.Design.HtmlChart.WizardForm
{
    partial class HtmlChartYAxisPage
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
            this.gb_YAxis_Properties = new System.Windows.Forms.GroupBox();
            this.txt_YAxis_Name = new System.Windows.Forms.TextBox();
            this.lb_YAxis_Name = new System.Windows.Forms.Label();
            this.chb_YAxis_Visible = new System.Windows.Forms.CheckBox();
            this.txt_YAxis_AxisCrossingValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.chb_YAxis_Reversed = new System.Windows.Forms.CheckBox();
            this.txt_YAxis_Step = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_YAxis_AxisCrossingValue = new System.Windows.Forms.Label();
            this.txt_YAxis_MinValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_YAxis_MaxValue = new System.Windows.Forms.Label();
            this.lb_YAxis_MinValue = new System.Windows.Forms.Label();
            this.txt_YAxis_MaxValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_YAxis_Step = new System.Windows.Forms.Label();
            this.mlbAdditionalYAxis = new SelleZo.Rad.Charting.ManagedListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txt_AdditionalYAxis_Name = new System.Windows.Forms.TextBox();
            this.lb_AdditionalYAxis_Name = new System.Windows.Forms.Label();
            this.chb_AdditionalYAxis_Visible = new System.Windows.Forms.CheckBox();
            this.txt_AdditionalYAxis_AxisCrossingValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.chb_AdditionalYAxis_Reversed = new System.Windows.Forms.CheckBox();
            this.txt_AdditionalYAxis_Step = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_AdditionalYAxis_AxisCrossingValue = new System.Windows.Forms.Label();
            this.txt_AdditionalYAxis_MinValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_AdditionalYAxis_MaxValue = new System.Windows.Forms.Label();
            this.lb_AdditionalYAxis_MinValue = new System.Windows.Forms.Label();
            this.txt_AdditionalYAxis_MaxValue = new SelleZo.Rad.Web.Design.HtmlChart.WizardForm.NumberEdit();
            this.lb_AdditinoalYAxis_Step = new System.Windows.Forms.Label();
            this.gb_YAxis_Properties.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb_YAxis_Properties
            // 
            this.gb_YAxis_Properties.Controls.Add(this.txt_YAxis_Name);
            this.gb_YAxis_Properties.Controls.Add(this.lb_YAxis_Name);
            this.gb_YAxis_Properties.Controls.Add(this.chb_YAxis_Visible);
            this.gb_YAxis_Properties.Controls.Add(this.txt_YAxis_AxisCrossingValue);
            this.gb_YAxis_Properties.Controls.Add(this.chb_YAxis_Reversed);
            this.gb_YAxis_Properties.Controls.Add(this.txt_YAxis_Step);
            this.gb_YAxis_Properties.Controls.Add(this.lb_YAxis_AxisCrossingValue);
            this.gb_YAxis_Properties.Controls.Add(this.txt_YAxis_MinValue);
            this.gb_YAxis_Properties.Controls.Add(this.lb_YAxis_MaxValue);
            this.gb_YAxis_Properties.Controls.Add(this.lb_YAxis_MinValue);
            this.gb_YAxis_Properties.Controls.Add(this.txt_YAxis_MaxValue);
            this.gb_YAxis_Properties.Controls.Add(this.lb_YAxis_Step);
            this.gb_YAxis_Properties.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.gb_YAxis_Properties.Location = new System.Drawing.Point(10, 10);
            this.gb_YAxis_Properties.Name = "gb_YAxis_Properties";
            this.gb_YAxis_Properties.Size = new System.Drawing.Size(284, 402);
            this.gb_YAxis_Properties.TabIndex = 0;
            this.gb_YAxis_Properties.TabStop = false;
            this.gb_YAxis_Properties.Text = "YAxis";
            // 
            // txt_YAxis_Name
            // 
            this.txt_YAxis_Name.Location = new System.Drawing.Point(133, 90);
            this.txt_YAxis_Name.Name = "txt_YAxis_Name";
            this.txt_YAxis_Name.Size = new System.Drawing.Size(140, 21);
            this.txt_YAxis_Name.TabIndex = 28;
            // 
            // lb_YAxis_Name
            // 
            this.lb_YAxis_Name.AutoSize = true;
            this.lb_YAxis_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_YAxis_Name.Location = new System.Drawing.Point(10, 90);
            this.lb_YAxis_Name.Name = "lb_YAxis_Name";
            this.lb_YAxis_Name.Size = new System.Drawing.Size(44, 15);
            this.lb_YAxis_Name.TabIndex = 3;
            this.lb_YAxis_Name.Text = "Name:";
            // 
            // chb_YAxis_Visible
            // 
            this.chb_YAxis_Visible.AutoSize = true;
            this.chb_YAxis_Visible.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chb_YAxis_Visible.Location = new System.Drawing.Point(10, 20);
            this.chb_YAxis_Visible.Name = "chb_YAxis_Visible";
            this.chb_YAxis_Visible.Size = new System.Drawing.Size(62, 19);
            this.chb_YAxis_Visible.TabIndex = 1;
            this.chb_YAxis_Visible.Text = "Visible";
            this.chb_YAxis_Visible.UseVisualStyleBackColor = true;
            // 
            // txt_YAxis_AxisCrossingValue
            // 
            this.txt_YAxis_AxisCrossingValue.AllowDecimal = true;
            this.txt_YAxis_AxisCrossingValue.AllowNegative = true;
            this.txt_YAxis_AxisCrossingValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txt_YAxis_AxisCrossingValue.Location = new System.Drawing.Point(133, 230);
            this.txt_YAxis_AxisCrossingValue.Name = "txt_YAxis_AxisCrossingValue";
            this.txt_YAxis_AxisCrossingValue.Size = new System.Drawing.Size(140, 21);
            this.txt_YAxis_AxisCrossingValue.TabIndex = 12;
            // 
            // chb_YAxis_Reversed
            // 
            this.chb_YAxis_Reversed.AutoSize = true;
            this.chb_YAxis_Reversed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chb_YAxis_Reversed.Location = new System.Drawing.Point(10, 55);
            this.chb_YAxis_Reversed.Name = "chb_YAxis_Reversed";
            this.chb_YAxis_Reversed.Size = new System.Drawing.Size(78, 19);
            this.chb_YAxis_Reversed.TabIndex = 2;
            this.chb_YAxis_Reversed.Text = "Reversed";
            this.chb_YAxis_Reversed.UseVisualStyleBackColor = true;
            // 
            // txt_YAxis_Step
            // 
            this.txt_YAxis_Step.AllowDecimal = true;
            this.txt_YAxis_Step.AllowNegative = true;
            this.txt_YAxis_Step.Location = new System.Drawing.Point(133, 195);
            this.txt_YAxis_Step.Name = "txt_YAxis_Step";
            this.txt_YAxis_Step.Size = new System.Drawing.Size(140, 21);
            this.txt_YAxis_Step.TabIndex = 10;
            // 
            // lb_YAxis_AxisCrossingValue
            // 
            this.lb_YAxis_AxisCrossingValue.AutoSize = true;
            this.lb_YAxis_AxisCrossingValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_YAxis_AxisCrossingValue.Location = new System.Drawing.Point(10, 230);
            this.lb_YAxis_AxisCrossingValue.Name = "lb_YAxis_AxisCrossingValue";
            this.lb_YAxis_AxisCrossingValue.Size = new System.Drawing.Size(117, 15);
            this.lb_YAxis_AxisCrossingValue.TabIndex = 11;
            this.lb_YAxis_AxisCrossingValue.Text = "Axis Crossing Value:";
            // 
            // txt_YAxis_MinValue
            // 
            this.txt_YAxis_MinValue.AllowDecimal = true;
            this.txt_YAxis_MinValue.AllowNegative = true;
            this.txt_YAxis_MinValue.Location = new System.Drawing.Point(133, 125);
            this.txt_YAxis_MinValue.Name = "txt_YAxis_MinValue";
            this.txt_YAxis_MinValue.Size = new System.Drawing.Size(140, 21);
            this.txt_YAxis_MinValue.TabIndex = 6;
            // 
            // lb_YAxis_MaxValue
            // 
            this.lb_YAxis_MaxValue.AutoSize = true;
            this.lb_YAxis_MaxValue.Location = new System.Drawing.Point(10, 160);
            this.lb_YAxis_MaxValue.Name = "lb_YAxis_MaxValue";
            this.lb_YAxis_MaxValue.Size = new System.Drawing.Size(68, 15);
            this.lb_YAxis_MaxValue.TabIndex = 7;
            this.lb_YAxis_MaxValue.Text = "Max Value:";
            // 
            // lb_YAxis_MinValue
            // 
            this.lb_YAxis_MinValue.AutoSize = true;
            this.lb_YAxis_MinValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_YAxis_MinValue.Location = new System.Drawing.Point(10, 125);
            this.lb_YAxis_MinValue.Name = "lb_YAxis_MinValue";
            this.lb_YAxis_MinValue.Size = new System.Drawing.Size(65, 15);
            this.lb_YAxis_MinValue.TabIndex = 5;
            this.lb_YAxis_MinValue.Text = "Min Value:";
            // 
            // txt_YAxis_MaxValue
            // 
            this.txt_YAxis_MaxValue.AllowDecimal = true;
            this.txt_YAxis_MaxValue.AllowNegative = true;
            this.txt_YAxis_MaxValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txt_YAxis_MaxValue.Location = new System.Drawing.Point(133, 160);
            this.txt_YAxis_MaxValue.Name = "txt_YAxis_MaxValue";
            this.txt_YAxis_MaxValue.Size = new System.Drawing.Size(140, 21);
            this.txt_YAxis_MaxValue.TabIndex = 8;
            // 
            // lb_YAxis_Step
            // 
            this.lb_YAxis_Step.AutoSize = true;
            this.lb_YAxis_Step.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_YAxis_Step.Location = new System.Drawing.Point(10, 195);
            this.lb_YAxis_Step.Name = "lb_YAxis_Step";
            this.lb_YAxis_Step.Size = new System.Drawing.Size(35, 15);
            this.lb_YAxis_Step.TabIndex = 9;
            this.lb_YAxis_Step.Text = "Step:";
            // 
            // mlbAdditionalYAxis
            // 
            this.mlbAdditionalYAxis.AutoSize = true;
            this.mlbAdditionalYAxis.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mlbAdditionalYAxis.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.mlbAdditionalYAxis.IsSkinned = true;
            this.mlbAdditionalYAxis.Location = new System.Drawing.Point(10, 20);
            this.mlbAdditionalYAxis.Name = "mlbAdditionalYAxis";
            this.mlbAdditionalYAxis.Size = new System.Drawing.Size(252, 111);
            this.mlbAdditionalYAxis.TabIndex = 14;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txt_AdditionalYAxis_Name);
            this.groupBox1.Controls.Add(this.lb_AdditionalYAxis_Name);
            this.groupBox1.Controls.Add(this.chb_AdditionalYAxis_Visible);
            this.groupBox1.Controls.Add(this.mlbAdditionalYAxis);
            this.groupBox1.Controls.Add(this.txt_AdditionalYAxis_AxisCrossingValue);
            this.groupBox1.Controls.Add(this.chb_AdditionalYAxis_Reversed);
            this.groupBox1.Controls.Add(this.txt_AdditionalYAxis_Step);
            this.groupBox1.Controls.Add(this.lb_AdditionalYAxis_AxisCrossingValue);
            this.groupBox1.Controls.Add(this.txt_AdditionalYAxis_MinValue);
            this.groupBox1.Controls.Add(this.lb_AdditionalYAxis_MaxValue);
            this.groupBox1.Controls.Add(this.lb_AdditionalYAxis_MinValue);
            this.groupBox1.Controls.Add(this.txt_AdditionalYAxis_MaxValue);
            this.groupBox1.Controls.Add(this.lb_AdditinoalYAxis_Step);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBox1.Location = new System.Drawing.Point(305, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(326, 402);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "AdditionalYAxes";
            // 
            // txt_AdditionalYAxis_Name
            // 
            this.txt_AdditionalYAxis_Name.Enabled = false;
            this.txt_AdditionalYAxis_Name.Location = new System.Drawing.Point(133, 195);
            this.txt_AdditionalYAxis_Name.Name = "txt_AdditionalYAxis_Name";
            this.txt_AdditionalYAxis_Name.Size = new System.Drawing.Size(140, 21);
            this.txt_AdditionalYAxis_Name.TabIndex = 27;
            // 
            // lb_AdditionalYAxis_Name
            // 
            this.lb_AdditionalYAxis_Name.AutoSize = true;
            this.lb_AdditionalYAxis_Name.Enabled = false;
            this.lb_AdditionalYAxis_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_AdditionalYAxis_Name.Location = new System.Drawing.Point(10, 195);
            this.lb_AdditionalYAxis_Name.Name = "lb_AdditionalYAxis_Name";
            this.lb_AdditionalYAxis_Name.Size = new System.Drawing.Size(44, 15);
            this.lb_AdditionalYAxis_Name.TabIndex = 17;
            this.lb_AdditionalYAxis_Name.Text = "Name:";
            // 
            // chb_AdditionalYAxis_Visible
            // 
            this.chb_AdditionalYAxis_Visible.AutoSize = true;
            this.chb_AdditionalYAxis_Visible.Enabled = false;
            this.chb_AdditionalYAxis_Visible.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chb_AdditionalYAxis_Visible.Location = new System.Drawing.Point(10, 125);
            this.chb_AdditionalYAxis_Visible.Name = "chb_AdditionalYAxis_Visible";
            this.chb_AdditionalYAxis_Visible.Size = new System.Drawing.Size(62, 19);
            this.chb_AdditionalYAxis_Visible.TabIndex = 15;
            this.chb_AdditionalYAxis_Visible.Text = "Visible";
            this.chb_AdditionalYAxis_Visible.UseVisualStyleBackColor = true;
            // 
            // txt_AdditionalYAxis_AxisCrossingValue
            // 
            this.txt_AdditionalYAxis_AxisCrossingValue.AllowDecimal = true;
            this.txt_AdditionalYAxis_AxisCrossingValue.AllowNegative = true;
            this.txt_AdditionalYAxis_AxisCrossingValue.Enabled = false;
            this.txt_AdditionalYAxis_AxisCrossingValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txt_AdditionalYAxis_AxisCrossingValue.Location = new System.Drawing.Point(133, 335);
            this.txt_AdditionalYAxis_AxisCrossingValue.Name = "txt_AdditionalYAxis_AxisCrossingValue";
            this.txt_AdditionalYAxis_AxisCrossingValue.Size = new System.Drawing.Size(140, 21);
            this.txt_AdditionalYAxis_AxisCrossingValue.TabIndex = 26;
            // 
            // chb_AdditionalYAxis_Reversed
            // 
            this.chb_AdditionalYAxis_Reversed.AutoSize = true;
            this.chb_AdditionalYAxis_Reversed.Enabled = false;
            this.chb_AdditionalYAxis_Reversed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chb_AdditionalYAxis_Reversed.Location = new System.Drawing.Point(10, 160);
            this.chb_AdditionalYAxis_Reversed.Name = "chb_AdditionalYAxis_Reversed";
            this.chb_AdditionalYAxis_Reversed.Size = new System.Drawing.Size(78, 19);
            this.chb_AdditionalYAxis_Reversed.TabIndex = 16;
            this.chb_AdditionalYAxis_Reversed.Text = "Reversed";
            this.chb_AdditionalYAxis_Reversed.UseVisualStyleBackColor = true;
            // 
            // txt_AdditionalYAxis_Step
            // 
            this.txt_AdditionalYAxis_Step.AllowDecimal = true;
            this.txt_AdditionalYAxis_Step.AllowNegative = true;
            this.txt_AdditionalYAxis_Step.Enabled = false;
            this.txt_AdditionalYAxis_Step.Location = new System.Drawing.Point(133, 300);
            this.txt_AdditionalYAxis_Step.Name = "txt_AdditionalYAxis_Step";
            this.txt_AdditionalYAxis_Step.Size = new System.Drawing.Size(140, 21);
            this.txt_AdditionalYAxis_Step.TabIndex = 24;
            // 
            // lb_AdditionalYAxis_AxisCrossingValue
            // 
            this.lb_AdditionalYAxis_AxisCrossingValue.AutoSize = true;
            this.lb_AdditionalYAxis_AxisCrossingValue.Enabled = false;
            this.lb_AdditionalYAxis_AxisCrossingValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_AdditionalYAxis_AxisCrossingValue.Location = new System.Drawing.Point(10, 335);
            this.lb_AdditionalYAxis_AxisCrossingValue.Name = "lb_AdditionalYAxis_AxisCrossingValue";
            this.lb_AdditionalYAxis_AxisCrossingValue.Size = new System.Drawing.Size(117, 15);
            this.lb_AdditionalYAxis_AxisCrossingValue.TabIndex = 25;
            this.lb_AdditionalYAxis_AxisCrossingValue.Text = "Axis Crossing Value:";
            // 
            // txt_AdditionalYAxis_MinValue
            // 
            this.txt_AdditionalYAxis_MinValue.AllowDecimal = true;
            this.txt_AdditionalYAxis_MinValue.AllowNegative = true;
            this.txt_AdditionalYAxis_MinValue.Enabled = false;
            this.txt_AdditionalYAxis_MinValue.Location = new System.Drawing.Point(133, 230);
            this.txt_AdditionalYAxis_MinValue.Name = "txt_AdditionalYAxis_MinValue";
            this.txt_AdditionalYAxis_MinValue.Size = new System.Drawing.Size(140, 21);
            this.txt_AdditionalYAxis_MinValue.TabIndex = 20;
            // 
            // lb_AdditionalYAxis_MaxValue
            // 
            this.lb_AdditionalYAxis_MaxValue.AutoSize = true;
            this.lb_AdditionalYAxis_MaxValue.Enabled = false;
            this.lb_AdditionalYAxis_MaxValue.Location = new System.Drawing.Point(10, 265);
            this.lb_AdditionalYAxis_MaxValue.Name = "lb_AdditionalYAxis_MaxValue";
            this.lb_AdditionalYAxis_MaxValue.Size = new System.Drawing.Size(68, 15);
            this.lb_AdditionalYAxis_MaxValue.TabIndex = 21;
            this.lb_AdditionalYAxis_MaxValue.Text = "Max Value:";
            // 
            // lb_AdditionalYAxis_MinValue
            // 
            this.lb_AdditionalYAxis_MinValue.AutoSize = true;
            this.lb_AdditionalYAxis_MinValue.Enabled = false;
            this.lb_AdditionalYAxis_MinValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_AdditionalYAxis_MinValue.Location = new System.Drawing.Point(10, 230);
            this.lb_AdditionalYAxis_MinValue.Name = "lb_AdditionalYAxis_MinValue";
            this.lb_AdditionalYAxis_MinValue.Size = new System.Drawing.Size(65, 15);
            this.lb_AdditionalYAxis_MinValue.TabIndex = 19;
            this.lb_AdditionalYAxis_MinValue.Text = "Min Value:";
            // 
            // txt_AdditionalYAxis_MaxValue
            // 
            this.txt_AdditionalYAxis_MaxValue.AllowDecimal = true;
            this.txt_AdditionalYAxis_MaxValue.AllowNegative = true;
            this.txt_AdditionalYAxis_MaxValue.Enabled = false;
            this.txt_AdditionalYAxis_MaxValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txt_AdditionalYAxis_MaxValue.Location = new System.Drawing.Point(133, 265);
            this.txt_AdditionalYAxis_MaxValue.Name = "txt_AdditionalYAxis_MaxValue";
            this.txt_AdditionalYAxis_MaxValue.Size = new System.Drawing.Size(140, 21);
            this.txt_AdditionalYAxis_MaxValue.TabIndex = 22;
            // 
            // lb_AdditinoalYAxis_Step
            // 
            this.lb_AdditinoalYAxis_Step.AutoSize = true;
            this.lb_AdditinoalYAxis_Step.Enabled = false;
            this.lb_AdditinoalYAxis_Step.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_AdditinoalYAxis_Step.Location = new System.Drawing.Point(10, 300);
            this.lb_AdditinoalYAxis_Step.Name = "lb_AdditinoalYAxis_Step";
            this.lb_AdditinoalYAxis_Step.Size = new System.Drawing.Size(35, 15);
            this.lb_AdditinoalYAxis_Step.TabIndex = 23;
            this.lb_AdditinoalYAxis_Step.Text = "Step:";
            // 
            // HtmlChartYAxisPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.gb_YAxis_Properties);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "HtmlChartYAxisPage";
            this.Size = new System.Drawing.Size(640, 415);
            this.Load += new System.EventHandler(this.HtmlChartYAxisPage_Load);
            this.gb_YAxis_Properties.ResumeLayout(false);
            this.gb_YAxis_Properties.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gb_YAxis_Properties;
        private System.Windows.Forms.CheckBox chb_YAxis_Visible;
        private NumberEdit txt_YAxis_AxisCrossingValue;
        private System.Windows.Forms.CheckBox chb_YAxis_Reversed;
        private NumberEdit txt_YAxis_Step;
        private System.Windows.Forms.Label lb_YAxis_AxisCrossingValue;
        private NumberEdit txt_YAxis_MinValue;
        private System.Windows.Forms.Label lb_YAxis_MaxValue;
        private System.Windows.Forms.Label lb_YAxis_MinValue;
        private NumberEdit txt_YAxis_MaxValue;
        private System.Windows.Forms.Label lb_YAxis_Step;
        private SelleZo.Rad.Charting.ManagedListBox mlbAdditionalYAxis;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chb_AdditionalYAxis_Visible;
        private NumberEdit txt_AdditionalYAxis_AxisCrossingValue;
        private System.Windows.Forms.CheckBox chb_AdditionalYAxis_Reversed;
        private NumberEdit txt_AdditionalYAxis_Step;
        private System.Windows.Forms.Label lb_AdditionalYAxis_AxisCrossingValue;
        private NumberEdit txt_AdditionalYAxis_MinValue;
        private System.Windows.Forms.Label lb_AdditionalYAxis_MaxValue;
        private System.Windows.Forms.Label lb_AdditionalYAxis_MinValue;
        private NumberEdit txt_AdditionalYAxis_MaxValue;
        private System.Windows.Forms.Label lb_AdditinoalYAxis_Step;
        private System.Windows.Forms.Label lb_YAxis_Name;
        private System.Windows.Forms.Label lb_AdditionalYAxis_Name;
        private System.Windows.Forms.TextBox txt_AdditionalYAxis_Name;
        private System.Windows.Forms.TextBox txt_YAxis_Name;
    }
}
