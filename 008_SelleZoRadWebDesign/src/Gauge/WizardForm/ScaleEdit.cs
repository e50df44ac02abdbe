/*
 * Edits the min, max, minor unit, major unit and reverse flag of one scale. LoadScaleProperties
 * copies a ScaleBase's values into the boxes, and SaveScaleProperties writes the boxes back. The
 * control keeps no reference to the scale, so the caller must pass the scale it wants changed to
 * each call.
 */
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.Gauge;
// The wizards' number box is the one of the HTML chart wizard.
using SelleZo.Rad.Web.Design.HtmlChart.WizardForm;

namespace SelleZo.Rad.Web.Design.Gauge.WizardForm
{
    [Description("This control allow the user to edit the Scale Properties")]
    [ComVisible(false)]
    public class ScaleEdit : UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lbMin;
        private NumberEdit txtMin;
        private System.Windows.Forms.Label lbMax;
        private NumberEdit txtMax;
        private System.Windows.Forms.Label lbMinorUnit;
        private NumberEdit txtMinorUnit;
        private NumberEdit txtMajorUnit;
        private System.Windows.Forms.Label lbMajorUnit;
        private System.Windows.Forms.CheckBox chkReverse;

        public ScaleEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects a non-null scale, since every line reads from it. Each number is shown as its
        /// ToString text.
        /// </summary>
        public void LoadScaleProperties(ScaleBase scale)
        {
            //Load the values from component in to the fields
            txtMin.Text = scale.Min.ToString();
            txtMax.Text = scale.Max.ToString();
            txtMinorUnit.Text = scale.MinorUnit.ToString();
            txtMajorUnit.Text = scale.MajorUnit.ToString();
            chkReverse.Checked = scale.Reverse;
        }

        public void SaveScaleProperties(ScaleBase scale)
        {
            //Save the values from the fields to the component
            scale.Min = txtMin.DecimalValue ?? 0;
            // An empty Min box saves 0 and an empty Max box saves 100, so both limits always
            // receive a number. The two unit boxes below pass their nullable value through as it
            // is, empty included.
            scale.Max = txtMax.DecimalValue ?? 100;
            scale.MinorUnit = txtMinorUnit.DecimalValue;
            scale.MajorUnit = txtMajorUnit.DecimalValue;
            scale.Reverse = chkReverse.Checked;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            this.lbMin = new System.Windows.Forms.Label();
            this.txtMin = new NumberEdit();
            this.lbMax = new System.Windows.Forms.Label();
            this.txtMax = new NumberEdit();
            this.lbMinorUnit = new System.Windows.Forms.Label();
            this.txtMinorUnit = new NumberEdit();
            this.txtMajorUnit = new NumberEdit();
            this.lbMajorUnit = new System.Windows.Forms.Label();
            this.chkReverse = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lbMin
            // 
            this.lbMin.AutoSize = true;
            this.lbMin.Location = new System.Drawing.Point(10, 45);
            this.lbMin.Name = "lbMin";
            this.lbMin.Size = new System.Drawing.Size(34, 15);
            this.lbMin.TabIndex = 0;
            this.lbMin.Text = "Min :";
            // 
            // txtMin
            // 
            this.txtMin.AllowDecimal = true;
            this.txtMin.AllowNegative = true;
            this.txtMin.Location = new System.Drawing.Point(83, 45);
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(140, 21);
            this.txtMin.TabIndex = 1;
            // 
            // lbMax
            // 
            this.lbMax.AutoSize = true;
            this.lbMax.Location = new System.Drawing.Point(10, 80);
            this.lbMax.Name = "lbMax";
            this.lbMax.Size = new System.Drawing.Size(37, 15);
            this.lbMax.TabIndex = 2;
            this.lbMax.Text = "Max :";
            // 
            // txtMax
            // 
            this.txtMax.AllowDecimal = true;
            this.txtMax.AllowNegative = true;
            this.txtMax.Location = new System.Drawing.Point(83, 80);
            this.txtMax.Name = "txtMax";
            this.txtMax.Size = new System.Drawing.Size(140, 21);
            this.txtMax.TabIndex = 3;
            // 
            // lbMinorUnit
            // 
            this.lbMinorUnit.AutoSize = true;
            this.lbMinorUnit.Location = new System.Drawing.Point(10, 115);
            this.lbMinorUnit.Name = "lbMinorUnit";
            this.lbMinorUnit.Size = new System.Drawing.Size(67, 15);
            this.lbMinorUnit.TabIndex = 4;
            this.lbMinorUnit.Text = "MinorUnit :";
            // 
            // txtMinorUnit
            // 
            this.txtMinorUnit.AllowDecimal = true;
            this.txtMinorUnit.AllowNegative = true;
            this.txtMinorUnit.Location = new System.Drawing.Point(83, 115);
            this.txtMinorUnit.Name = "txtMinorUnit";
            this.txtMinorUnit.Size = new System.Drawing.Size(140, 21);
            this.txtMinorUnit.TabIndex = 5;
            // 
            // txtMajorUnit
            // 
            this.txtMajorUnit.AllowDecimal = true;
            this.txtMajorUnit.AllowNegative = true;
            this.txtMajorUnit.Location = new System.Drawing.Point(85, 150);
            this.txtMajorUnit.Name = "txtMajorUnit";
            this.txtMajorUnit.Size = new System.Drawing.Size(140, 21);
            this.txtMajorUnit.TabIndex = 7;
            // 
            // lbMajorUnit
            // 
            this.lbMajorUnit.AutoSize = true;
            this.lbMajorUnit.Location = new System.Drawing.Point(10, 150);
            this.lbMajorUnit.Name = "lbMajorUnit";
            this.lbMajorUnit.Size = new System.Drawing.Size(67, 15);
            this.lbMajorUnit.TabIndex = 6;
            this.lbMajorUnit.Text = "MajorUnit :";
            // 
            // chkReverse
            // 
            this.chkReverse.AutoSize = true;
            this.chkReverse.Location = new System.Drawing.Point(10, 10);
            this.chkReverse.Name = "chkReverse";
            this.chkReverse.Size = new System.Drawing.Size(71, 19);
            this.chkReverse.TabIndex = 8;
            this.chkReverse.Text = "Reverse";
            this.chkReverse.UseVisualStyleBackColor = true;
            // 
            // ScaleEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkReverse);
            this.Controls.Add(this.txtMajorUnit);
            this.Controls.Add(this.lbMajorUnit);
            this.Controls.Add(this.txtMinorUnit);
            this.Controls.Add(this.lbMinorUnit);
            this.Controls.Add(this.txtMax);
            this.Controls.Add(this.lbMax);
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.lbMin);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ScaleEdit";
            this.Size = new System.Drawing.Size(269, 219);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
