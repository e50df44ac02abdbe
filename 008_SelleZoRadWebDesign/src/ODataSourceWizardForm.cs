/*
 * Hosts the RadODataDataSource configuration wizard, with one tab page for the DefineModel step
 * and one for the FilteringPagingSorting step. The steps reach the edited component through
 * DataSourceComponent. They share state through Wrapper and SelectedCollections, which DefineModel
 * fills after metadata loads and on each step change.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    public class ODataSourceWizardForm : WizardStepsControl
    {        
        /// <summary>
        /// Private components list to hold managed resources
        /// </summary>
        private System.ComponentModel.IContainer components;

        private RadTabPage radTabPage1;
        private RadTabPage radTabPage2;
        private DefineModel defineModel;
        private FilteringPagingSorting filteringSortingPaging;

        /// <summary>
        /// Requires the base Designer to be a RadODataSourceDesigner; any other designer, or none,
        /// makes this getter throw a NullReferenceException.
        /// </summary>
        public UI.RadODataDataSource DataSourceComponent { get { return (Designer as RadODataSourceDesigner).DataSourceComponent; } }

        public override string Title { get { return "RadODataDataSource"; } }

        public WizardStep WizardStep
        {
            get
            {
                // Returns the first control on the current step page as a WizardStep, or null when
                // the page is empty or its first control is not a step.
                if (CurrentStep.Controls.Count > 0)
                {
                    return CurrentStep.Controls[0] as WizardStep;
                }
                return null;
            }            
        }

        public Design.ODataDataSource.MetadataWrapper Wrapper { get; set; }

        public string[] SelectedCollections { get; set; }

        // Designer Initialization
        public ODataSourceWizardForm()
        {
            InitializeComponent();
        }

        public ODataSourceWizardForm(string selectedTab, IDesigner designer)
            : base(selectedTab, designer)
        {
            InitializeComponent();

            var toolboxBitmapAttribute = DesignTimeHelper.GetAttribute<ToolboxBitmapAttribute>(this.Component);
        }

        protected override void OnStepChanged(WizardStep previous, WizardStep next)
        {
            // The previous step saves first, so values such as SelectedCollections are current
            // before the step resolved from CurrentStep binds its child controls.
            previous.SaveTemporaryState();
            this.WizardStep.BindChildControls();

            base.OnStepChanged(previous, next);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Component Initialization
        private void InitializeComponent()
        {
            radTabPage1 = new RadTabPage();
            defineModel = new DefineModel();
            radTabPage2 = new RadTabPage();
            filteringSortingPaging = new FilteringPagingSorting();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            tabControl.SuspendLayout();
            radTabPage1.SuspendLayout();
            radTabPage2.SuspendLayout();
            SuspendLayout();
            // 
            // btnNext
            // 
            btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnNext.Location = new Point(436, 394);
            // 
            // btnFinish
            // 
            btnFinish.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnFinish.Location = new Point(517, 394);
            // 
            // btnCancel
            // 
            btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnCancel.Location = new Point(598, 394);
            // 
            // pictureBox1
            // 
            pictureBox1.Location = new Point(580, 14);
            // 
            // btnPrevious
            // 
            btnPrevious.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            btnPrevious.Location = new Point(355, 394);
            // 
            // tabControl
            // 
            tabControl.Controls.Add(radTabPage1);
            tabControl.Controls.Add(radTabPage2);
            tabControl.Location = new Point(9, 56);
            tabControl.Size = new Size(665, 330);
            // 
            // radTabPage1
            // 
            radTabPage1.Controls.Add(defineModel);
            radTabPage1.Location = new System.Drawing.Point(186, 1);
            radTabPage1.Name = "radTabPage1";
            radTabPage1.Selected = true;
            radTabPage1.Size = new System.Drawing.Size(462, 328);
            radTabPage1.TabIndex = 0;
            radTabPage1.Text = "Define Models";
            // 
            // defineModel
            // 
            defineModel.BackwardsEnabled = false;
            defineModel.FinishEnabled = false;
            defineModel.ForwardsEnabled = false;
            defineModel.Location = new System.Drawing.Point(0, 0);
            defineModel.Name = "defineModel";
            defineModel.Size = new System.Drawing.Size(511, 329);
            defineModel.TabIndex = 0;
            // 
            // radTabPage2
            // 
            radTabPage2.Controls.Add(filteringSortingPaging);
            radTabPage2.Location = new System.Drawing.Point(186, 1);
            radTabPage2.Name = "radTabPage2";
            radTabPage2.Selected = true;
            radTabPage2.Size = new System.Drawing.Size(462, 328);
            radTabPage2.TabIndex = 1;
            radTabPage2.Text = "Filtering, Sorting and Paging";
            // 
            // filteringSortingPaging
            // 
            filteringSortingPaging.BackwardsEnabled = false;
            filteringSortingPaging.FinishEnabled = false;
            filteringSortingPaging.ForwardsEnabled = false;
            filteringSortingPaging.Location = new System.Drawing.Point(0, -1);
            filteringSortingPaging.Name = "filteringSortingPaging";
            filteringSortingPaging.Size = new System.Drawing.Size(475, 329);
            filteringSortingPaging.TabIndex = 0;
            // 
            // ODataSourceWizardForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(686, 429);
            Name = "ODataSourceWizardForm";
            Text = "Configuration Wizard";
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            tabControl.ResumeLayout(false);
            radTabPage1.ResumeLayout(false);
            radTabPage2.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
