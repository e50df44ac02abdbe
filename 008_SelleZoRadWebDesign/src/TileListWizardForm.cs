/*
 * Wizard dialog for RadTileList, built on WizardTabControl with two tabs: "Edit Tiles", which
 * hosts TileListAddRemoveTilesPage, and "DataBindings", which hosts TileListDataBindingsPage. The
 * constructor passes the requested page name and the designer to the base class before it builds
 * the controls, and keeps the designer in a field.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using System.Web.UI;
using System.Windows.Forms.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class TileListWizardForm : WizardTabControl
    {
        /// <summary>
        /// Caption text the base wizard form reads for this dialog.
        /// </summary>
        public override string Title
        {
            get { return "RadTileList"; }
        }

        private readonly RadTileListDesigner _designer;

        public TileListWizardForm(string selectedPage , RadTileListDesigner designer)
            : base(selectedPage, designer)
        {
            _designer = designer;
            this.InitializeComponent();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resizes and places controls that come from the base form: tabControl, pictureBox1 and
        /// the Cancel, OK and Apply buttons. It then adds the two tabs, with Edit Tiles added first
        /// and marked Selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.radTileDataBindingsTabPage = new RadTabPage();
            this.tileListDataBindingsPage1 = new TileListDataBindingsPage();
            this.radEditTilesTabPage = new RadTabPage();
            this.tileListAddRemoveTilesPage1 = new TileListAddRemoveTilesPage();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.radTileDataBindingsTabPage.SuspendLayout();
            this.radEditTilesTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.radEditTilesTabPage);
            this.tabControl.Controls.Add(this.radTileDataBindingsTabPage);
            this.tabControl.Location = new System.Drawing.Point(6, 58);
            this.tabControl.Size = new System.Drawing.Size(845, 381);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(730, 16);
            this.pictureBox1.Size = new System.Drawing.Size(112, 28);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Location = new System.Drawing.Point(763, 451);
            this.cancelFormButton.Size = new System.Drawing.Size(87, 27);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(668, 451);
            this.okButton.Size = new System.Drawing.Size(87, 27);
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(574, 451);
            this.applyButton.Size = new System.Drawing.Size(87, 27);
            // 
            // radTileDataBindingsTabPage
            // 
            this.radTileDataBindingsTabPage.Controls.Add(this.tileListDataBindingsPage1);
            this.radTileDataBindingsTabPage.Location = new System.Drawing.Point(186, 1);
            this.radTileDataBindingsTabPage.Name = "radTileDataBindingsTabPage";
            this.radTileDataBindingsTabPage.Size = new System.Drawing.Size(642, 379);
            this.radTileDataBindingsTabPage.TabIndex = 0;
            this.radTileDataBindingsTabPage.Text = "DataBindings";
            // 
            // tileListDataBindingsPage1
            // 
            this.tileListDataBindingsPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.tileListDataBindingsPage1.Location = new System.Drawing.Point(0, -2);
            this.tileListDataBindingsPage1.Name = "tileListDataBindingsPage1";
            this.tileListDataBindingsPage1.Size = new System.Drawing.Size(608, 378);
            this.tileListDataBindingsPage1.TabIndex = 0;
            // 
            // radEditTilesTabPage
            // 
            this.radEditTilesTabPage.Controls.Add(this.tileListAddRemoveTilesPage1);
            this.radEditTilesTabPage.Location = new System.Drawing.Point(186, 1);
            this.radEditTilesTabPage.Name = "radEditTilesTabPage";
            this.radEditTilesTabPage.Selected = true;
            this.radEditTilesTabPage.Size = new System.Drawing.Size(642, 379);
            this.radEditTilesTabPage.TabIndex = 1;
            this.radEditTilesTabPage.Text = "Edit Tiles";
            // 
            // tileListAddRemoveTilesPage1
            // 
            this.tileListAddRemoveTilesPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.tileListAddRemoveTilesPage1.Location = new System.Drawing.Point(0, 0);
            this.tileListAddRemoveTilesPage1.Name = "tileListAddRemoveTilesPage1";
            this.tileListAddRemoveTilesPage1.Size = new System.Drawing.Size(608, 378);
            this.tileListAddRemoveTilesPage1.TabIndex = 0;
            // 
            // TileListWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.ClientSize = new System.Drawing.Size(856, 492);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "TileListWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.radTileDataBindingsTabPage.ResumeLayout(false);
            this.radEditTilesTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private RadTabPage radTileDataBindingsTabPage;
        private RadTabPage radEditTilesTabPage;
        private TileListDataBindingsPage tileListDataBindingsPage1;
        private TileListAddRemoveTilesPage tileListAddRemoveTilesPage1;

        #endregion
    }
}
