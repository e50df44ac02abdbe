/*
 * Edits a radial gauge's pointer value and color and its cap size and color on one wizard page.
 * Initialize takes the component as a RadRadialGauge, gives that gauge to both color pickers and
 * fills the four editors from the gauge's pointer. Save writes the editors back to the same
 * pointer and cap. Save acts only after Initialize has found a RadRadialGauge.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI.Gauge;
// The wizards' number box is the one of the HTML chart wizard.
using SelleZo.Rad.Web.Design.HtmlChart.WizardForm;
using SelleZo.Rad.Web.UI;
using System.Drawing;

namespace SelleZo.Rad.Web.Design.Gauge.WizardForm.RadialGauge
{
    [Description("This control allow the user to edit the Radial Gauge Pointer Properties")]
    [ComVisible(false)]
    public class RadialGaugePointerTab : WizardPage, IWizardPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Null until Initialize finds a RadRadialGauge as the component, so calling Save before a
        /// successful Initialize changes nothing.
        /// </summary>
        private RadRadialGauge gauge;

        private System.Windows.Forms.Label lbPointerPropertiesTitle;
        private System.Windows.Forms.Label lbValue;
        private NumberEdit txtValue;
        private System.Windows.Forms.Label lbColor;
        private ColorComboPicker ccpColor;
        private System.Windows.Forms.Label lbCapProerties;
        private System.Windows.Forms.Label lbSize;
        private NumberEdit txtCapSize;
        private System.Windows.Forms.Label lbCapColor;
        private ColorComboPicker ccpCapColor;

        public RadialGaugePointerTab()
        {
            InitializeComponent();
        }

        public void Save()
        {
            if (this.gauge != null)
            {
                var pointer = this.gauge.Pointer;

                pointer.Value = txtValue.DecimalValue;
                pointer.Color = ColorTranslator.FromHtml(ccpColor.Color);

                var cap = pointer.Cap;
                // DecimalValue is nullable, and the cast to float? keeps an empty box as null
                // instead of forcing a number.
                cap.Size = (float?)txtCapSize.DecimalValue;
                cap.Color = ColorTranslator.FromHtml(ccpCapColor.Color);
            }
        }

        /// <summary>
        /// Because this is declared new, it hides the base Initialize: a call made through a
        /// WizardPage reference runs the base method, not this one.
        /// </summary>
        public new void Initialize()
        {
            this.gauge = this.Component as RadRadialGauge;

            if (this.gauge != null)
            {
                // Both pickers get the gauge before LoadProperties sets their colors.
                ccpColor.component = gauge;
                ccpCapColor.component = gauge;

                LoadProperties();
            }
        }

        private void LoadProperties()
        {
            var pointer = this.gauge.Pointer;

            this.txtValue.Text = pointer.Value.ToString();
            // Colors travel as HTML strings. ToHtml here and FromHtml in Save convert between the
            // pointer's Color and the picker's string value.
            this.ccpColor.Color = ColorTranslator.ToHtml(pointer.Color);

            var cap = pointer.Cap;
            this.txtCapSize.Text = cap.Size.ToString();
            this.ccpCapColor.Color = ColorTranslator.ToHtml(cap.Color);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.lbPointerPropertiesTitle = new System.Windows.Forms.Label();
            this.lbValue = new System.Windows.Forms.Label();
            this.txtValue = new NumberEdit();
            this.lbColor = new System.Windows.Forms.Label();
            this.ccpColor = new ColorComboPicker();
            this.lbCapProerties = new System.Windows.Forms.Label();
            this.lbSize = new System.Windows.Forms.Label();
            this.txtCapSize = new NumberEdit();
            this.lbCapColor = new System.Windows.Forms.Label();
            this.ccpCapColor = new ColorComboPicker();
            this.SuspendLayout();

            // 
            // lbPointerPropertiesTitle
            // 
            this.lbPointerPropertiesTitle.AutoSize = true;
            this.lbPointerPropertiesTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbPointerPropertiesTitle.Location = new System.Drawing.Point(10, 20);
            this.lbPointerPropertiesTitle.Name = "lbPointerPropertiesTitle";
            this.lbPointerPropertiesTitle.Size = new System.Drawing.Size(55, 18);
            this.lbPointerPropertiesTitle.TabIndex = 0;
            this.lbPointerPropertiesTitle.Text = "Pointer";
            // 
            // lbValue
            // 
            this.lbValue.AutoSize = true;
            this.lbValue.Location = new System.Drawing.Point(10, 55);
            this.lbValue.Name = "lbValue";
            this.lbValue.Size = new System.Drawing.Size(44, 15);
            this.lbValue.TabIndex = 0;
            this.lbValue.Text = "Value :";
            // 
            // txtValue
            // 
            this.txtValue.AllowDecimal = true;
            this.txtValue.AllowNegative = true;
            this.txtValue.Location = new System.Drawing.Point(70, 55);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(140, 21);
            this.txtValue.TabIndex = 1;
            // 
            // lbColor
            // 
            this.lbColor.AutoSize = true;
            this.lbColor.Location = new System.Drawing.Point(10, 90);
            this.lbColor.Name = "lbColor";
            this.lbColor.Size = new System.Drawing.Size(42, 15);
            this.lbColor.TabIndex = 0;
            this.lbColor.Text = "Color :";
            // 
            // ccpColor
            // 
            this.ccpColor.Color = "";
            this.ccpColor.Location = new System.Drawing.Point(70, 90);
            this.ccpColor.Name = "ccpColor";
            this.ccpColor.Size = new System.Drawing.Size(180, 25);
            this.ccpColor.TabIndex = 2;
            // 
            // lbCapProerties
            // 
            this.lbCapProerties.AutoSize = true;
            this.lbCapProerties.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbCapProerties.Location = new System.Drawing.Point(270, 20);
            this.lbCapProerties.Name = "lbCapProerties";
            this.lbCapProerties.Size = new System.Drawing.Size(35, 18);
            this.lbCapProerties.TabIndex = 0;
            this.lbCapProerties.Text = "Cap";
            // 
            // lbSize
            // 
            this.lbSize.AutoSize = true;
            this.lbSize.Location = new System.Drawing.Point(270, 55);
            this.lbSize.Name = "lbSize";
            this.lbSize.Size = new System.Drawing.Size(37, 15);
            this.lbSize.TabIndex = 0;
            this.lbSize.Text = "Size :";
            // 
            // txtCapSize
            // 
            this.txtCapSize.AllowDecimal = true;
            this.txtCapSize.AllowNegative = true;
            this.txtCapSize.Location = new System.Drawing.Point(330, 55);
            this.txtCapSize.Name = "txtCapSize";
            this.txtCapSize.Size = new System.Drawing.Size(140, 21);
            this.txtCapSize.TabIndex = 3;
            // 
            // lbCapColor
            // 
            this.lbCapColor.AutoSize = true;
            this.lbCapColor.Location = new System.Drawing.Point(270, 90);
            this.lbCapColor.Name = "lbCapColor";
            this.lbCapColor.Size = new System.Drawing.Size(42, 15);
            this.lbCapColor.TabIndex = 0;
            this.lbCapColor.Text = "Color :";
            // 
            // ccpCapColor
            // 
            this.ccpCapColor.Color = "";
            this.ccpCapColor.Location = new System.Drawing.Point(330, 90);
            this.ccpCapColor.Name = "ccpCapColor";
            this.ccpCapColor.Size = new System.Drawing.Size(179, 25);
            this.ccpCapColor.TabIndex = 4;
            // 
            // RadialGaugePointerTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Controls.Add(this.ccpCapColor);
            this.Controls.Add(this.lbCapColor);
            this.Controls.Add(this.txtCapSize);
            this.Controls.Add(this.lbSize);
            this.Controls.Add(this.lbCapProerties);
            this.Controls.Add(this.ccpColor);
            this.Controls.Add(this.lbColor);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.lbValue);
            this.Controls.Add(this.lbPointerPropertiesTitle);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "RadialGaugePointerTab";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
