/*
 * Wizard page that edits a RadTileList's data bindings. On Load it takes the tile list's
 * DataBindings object, selects the first entry in the list box and shows the common binding in the
 * property grid. Choosing another entry swaps the grid to the matching per-tile binding object.
 * Initialize fills the data-source picker with the designer's current DataSourceID, and Save
 * assigns the held binding object back to the tile list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.ComponentModel.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class TileListDataBindingsPage : WizardPage, IWizardPage
    {
        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException if the form's designer is not a
        /// RadDataBoundControlDesigner.
        /// </summary>
        private RadDataBoundControlDesigner Designer
        {
            get { return (RadDataBoundControlDesigner)Form.Designer; }
        }

        #region Ctor

        public TileListDataBindingsPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A fresh binding object until Load replaces it with the component's own DataBindings, so
        /// Save always has an object to assign.
        /// </summary>
        SelleZo.Rad.Web.UI.TileListBinding dataBidndings = new TileListBinding();
        SelleZo.Rad.Web.UI.RadTileList tileList;

        #endregion


        #region IWizardPage Implementation

        public void Save()
        {
            // Requires Initialize or Load to have set tileList first.
            tileList.DataBindings = this.dataBidndings;
        }
        private string originalDataSourceID;

        public void Initialize()
        {
            // A direct cast that throws if the component is not a RadTileList, whereas Load uses a
            // soft cast and skips the setup instead.
            tileList = tileList = (SelleZo.Rad.Web.UI.RadTileList)Component;
            // The current DataSourceID is kept and passed on so the combo box can start with it
            // selected.
            originalDataSourceID = Designer.DataSourceID;
            FillDataSources(originalDataSourceID);
        }

        private void FillDataSources(string dataSourceID)
        {
            this.dataSourceComboBoxControl.Initialize(base.Component, dataSourceID, Designer);
        }

        #endregion

        private void TileListDataBindingsPage_Load(object sender, EventArgs e)
        {
            tileList = Component as SelleZo.Rad.Web.UI.RadTileList;
            if (tileList != null)
            {
                dataBidndings = tileList.DataBindings;
                // If nothing was selected yet, this raises SelectedIndexChanged. "CommonBindnig"
                // then falls to the default case, so the grid already shows CommonTileBinding
                // before the next line runs.
                lbTileListBindings.SelectedIndex = 0;
                this.propertyGrid.SelectedObject = dataBidndings.CommonTileBinding;
                this.propertyGrid.Update();
            }
        }

        private void lbTileListBindings_SelectedIndexChanged(object sender, EventArgs e)
        {

            // The cases match the list-box item strings exactly, misspellings included. For
            // example, "ContentTemplateBinding" selects ContentTemplateTileBinding, and
            // "CommonBindnig" or any unmatched text goes to the default.
            switch (lbTileListBindings.Text)
            {
                case "TextTileBindnig":
                    this.propertyGrid.SelectedObject = dataBidndings.TextTileBinding;
                    break;
                case "ImageTileBindnig":
                    this.propertyGrid.SelectedObject = dataBidndings.ImageTileBinding;
                    break;
                case "ImageAndTextTileBinding":
                    this.propertyGrid.SelectedObject = dataBidndings.ImageAndTextTileBinding;
                    break;
                case "IconTileBinding":
                    this.propertyGrid.SelectedObject = dataBidndings.IconTileBinding;
                    break;
                case "ContentTemplateBinding":
                    this.propertyGrid.SelectedObject = dataBidndings.ContentTemplateTileBinding;
                    break;
                case "LiveTileBindnig":
                    this.propertyGrid.SelectedObject = dataBidndings.LiveTileBinding;
                    break;
                default:
                    this.propertyGrid.SelectedObject = dataBidndings.CommonTileBinding;
                    break;
            }
            this.propertyGrid.Update();
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The container is disposed only when disposing is true, not on a finalizer pass, and then
        /// the base class handles the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the data-source picker at the top left, the binding list below it at (10,85)
        /// and the property grid on the right. The seven item strings added here are the keys the
        /// selection switch tests.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.lbTileListBindings = new System.Windows.Forms.ListBox();
            this.dataSourceComboBoxControl = new DataSourceComboBoxControl();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.propertyGrid.LineColor = System.Drawing.SystemColors.Control;
            this.propertyGrid.Location = new System.Drawing.Point(163, 8);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(426, 367);
            this.propertyGrid.TabIndex = 18;
            this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Control;
            // 
            // lbTileListBindings
            // 
            this.lbTileListBindings.BackColor = System.Drawing.SystemColors.Control;
            this.lbTileListBindings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbTileListBindings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.lbTileListBindings.FormattingEnabled = true;
            this.lbTileListBindings.ItemHeight = 15;
            this.lbTileListBindings.Items.AddRange(new object[] {
            "CommonBindnig",
            "TextTileBindnig",
            "ImageTileBindnig",
            "ImageAndTextTileBinding",
            "IconTileBinding",
            "ContentTemplateBinding",
            "LiveTileBindnig"});
            this.lbTileListBindings.Location = new System.Drawing.Point(10, 85);
            this.lbTileListBindings.Name = "lbTileListBindings";
            this.lbTileListBindings.Size = new System.Drawing.Size(147, 210);
            this.lbTileListBindings.TabIndex = 19;
            this.lbTileListBindings.SelectedIndexChanged += new System.EventHandler(this.lbTileListBindings_SelectedIndexChanged);
            // 
            // dataSourceComboBoxControl
            // 
            this.dataSourceComboBoxControl.Location = new System.Drawing.Point(0, 0);
            this.dataSourceComboBoxControl.Name = "dataSourceComboBoxControl";
            this.dataSourceComboBoxControl.Size = new System.Drawing.Size(157, 67);
            this.dataSourceComboBoxControl.TabIndex = 20;
            // 
            // TileListDataBindingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Controls.Add(this.dataSourceComboBoxControl);
            this.Controls.Add(this.lbTileListBindings);
            this.Controls.Add(this.propertyGrid);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "TileListDataBindingsPage";
            this.Size = new System.Drawing.Size(608, 378);
            this.Load += new System.EventHandler(this.TileListDataBindingsPage_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shows the binding object picked in the list box and edits it.
        /// </summary>
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.ListBox lbTileListBindings;
        private DataSourceComboBoxControl dataSourceComboBoxControl;

        #endregion
    }
}
