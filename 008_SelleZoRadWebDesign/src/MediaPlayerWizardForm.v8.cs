/*
 * Shows the RadMediaPlayer configuration wizard with a single "General" tab that hosts the general
 * settings control. The selected page name and the designer go to the base wizard. The layout code
 * then places the inherited tab control, picture box and buttons, and hides Apply.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;


namespace SelleZo.Rad.Web.Design
{
	/// <summary>
	/// Summary description for RadMediaPlayerWizardForm.
	/// </summary>
    public class RadMediaPlayerWizardForm : WizardTabControl
    {

        private RadTabPage radTabPageGeneral;
        private MediaPlayerWizardGeneralControl mediaPlayerWizardGeneralControl1;
        private RadMediaPlayerDesigner _designer;

        #region Properties

        /// <summary>
        /// The name of product that this wizard manages
        /// </summary>
        public override string Title
        {
            get
            {
                return "RadMediaPlayer";
            }
        }
        #endregion //Properties

        public RadMediaPlayerWizardForm(string selectedPage, RadMediaPlayerDesigner designer)
            : base(selectedPage, designer)
		{
            _designer = designer;
		    // Runs after the base constructor has completed, and only then are the inherited
		    // controls resized and placed.
		    InitializeComponent();
		}

        /// <summary>
        /// Custom Initialize Component Method
        /// </summary>
        protected void InitializeComponent()
        {
            this.radTabPageGeneral = new RadTabPage();
            this.mediaPlayerWizardGeneralControl1 = new MediaPlayerWizardGeneralControl();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            
            this.radTabPageGeneral.SuspendLayout();
            this.SuspendLayout();
            // tabControl
            this.tabControl.Controls.Add(this.radTabPageGeneral);
            this.tabControl.Location = new System.Drawing.Point(6, 58);
            this.tabControl.Size = new System.Drawing.Size(844, 430);
            // pictureBox1
            this.pictureBox1.Location = new System.Drawing.Point(758, 12);
            this.pictureBox1.Size = new System.Drawing.Size(112, 28);
            this.cancelFormButton.Location = new System.Drawing.Point(745, 497); 
            this.cancelFormButton.Size = new System.Drawing.Size(87, 27);
            this.okButton.Location = new System.Drawing.Point(650, 497);
            this.okButton.Size = new System.Drawing.Size(87, 27);
            this.applyButton.Location = new System.Drawing.Point(556, 497);
            this.applyButton.Size = new System.Drawing.Size(87, 27);
            this.applyButton.Visible = false;
            // radTabPageGeneral
            this.radTabPageGeneral.Controls.Add(this.mediaPlayerWizardGeneralControl1);
            this.radTabPageGeneral.Location = new System.Drawing.Point(186, 1);
            this.radTabPageGeneral.Name = "radTabPageGeneral";
            this.radTabPageGeneral.Selected = true;
            this.radTabPageGeneral.Size = new System.Drawing.Size(641, 428);
            this.radTabPageGeneral.TabIndex = 0;
            this.radTabPageGeneral.Text = "General";

            // mediaPlayerWizardGeneralControl1
            this.mediaPlayerWizardGeneralControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mediaPlayerWizardGeneralControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.mediaPlayerWizardGeneralControl1.Location = new System.Drawing.Point(0, 0);
            this.mediaPlayerWizardGeneralControl1.Name = "mediaPlayerWizardGeneralControl1";
            this.mediaPlayerWizardGeneralControl1.Size = new System.Drawing.Size(641, 428);
            this.mediaPlayerWizardGeneralControl1.TabIndex = 0;
            // RadMediaPlayerWizardForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.ClientSize = new System.Drawing.Size(882, 543);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadMediaPlayerWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.radTabPageGeneral.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
