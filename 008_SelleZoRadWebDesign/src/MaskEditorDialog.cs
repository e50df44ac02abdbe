/*
 * Modal form for picking or typing an input mask, with a list of predefined masks and a live
 * preview. The descriptors are built once and shown as rows in collection order, and each row's
 * Tag holds its mask so a selection maps back to its descriptor. Choosing a row copies its mask
 * into the mask box. Each text change pushes the text into the component and shows its prompt as
 * the preview. Header clicks re-sort the collection and rebuild the rows, and on load the row
 * matching the current mask is selected.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class MaskEditorDialog : RadInputEditorDialog
    {
        protected System.Windows.Forms.TextBox txtMask;
        protected System.Windows.Forms.Button btnOK;
        protected System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Label lblMask;
        protected System.Windows.Forms.Label lblPreview;
        protected System.Windows.Forms.TextBox txtPreview;
        protected System.Windows.Forms.ColumnHeader description;
        protected System.Windows.Forms.ColumnHeader format;
        protected System.Windows.Forms.ListView lstMasks;
        
        /// <summary>
        /// Row order in lstMasks mirrors this collection's order because every re-sort is followed
        /// by a full rebuild. SelectMask relies on that to turn a collection index into a row
        /// index.
        /// </summary>
        private DescriptorCollection predefinedMasks = new DescriptorCollection();

        /// <summary>
        /// Stays None until the first header click, after which clicks alternate between Ascending
        /// and Descending.
        /// </summary>
        private System.Windows.Forms.SortOrder maskSortOrder = System.Windows.Forms.SortOrder.None;

        private System.ComponentModel.Container components = null;

        public MaskEditorDialog(RadMaskedTextBox maskedTextBox)
            : base(new RadMaskedTextBox(), "RadMaskedTextBox")
        {
            // The order matters. Descriptors must exist before the list is filled, and controls
            // must exist before rows or text are set. Setting the mask text last raises
            // TextChanged, which draws the first preview.
            InitializePredefinedMasks();
            InitializeComponent();
            PopulateMasks();
            txtMask.Text = maskedTextBox.Mask;
        }

        private void InitializePredefinedMasks()
        {
            predefinedMasks.Add(new Descriptor("#####", "Numeric (5 digits)", "12345"));
            predefinedMasks.Add(new Descriptor("(###) ###-####", "Phone number", "(574) 555-0123"));
            predefinedMasks.Add(new Descriptor("###-####", "Phone number (no area code)", "555-0123"));
            predefinedMasks.Add(new Descriptor("###-##-####", "Social security", "000-00-1234"));
            predefinedMasks.Add(new Descriptor("#####-####", "Zip code", "12345-3456"));
            // The custom row carries no real mask, and UpdateMask leaves the typed text alone when
            // this row is chosen.
            predefinedMasks.Add(new Descriptor("custom", "<Custom>", ""));
        }

        private void PopulateMasks()
        {
            // Fill in list view
            lstMasks.Items.Clear();
            
            foreach (Descriptor item in predefinedMasks)
            {
                AddListViewItem(item);
            }
        }

        /// <summary>
        /// The columns are description then sample, matching the header order, and the tag keeps
        /// the mask so a selection can find its descriptor again.
        /// </summary>
        private void AddListViewItem(Descriptor target)
        {
            // Create item and initialize subitems
            System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[]
                {target.Description, target.Sample});

            // Set object reference for mask
            item.Tag = target.Value;

            // Add to list
            lstMasks.Items.Add(item);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            this.txtMask = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblMask = new System.Windows.Forms.Label();
            this.txtPreview = new System.Windows.Forms.TextBox();
            this.lblPreview = new System.Windows.Forms.Label();
            this.lstMasks = new System.Windows.Forms.ListView();
            this.description = new System.Windows.Forms.ColumnHeader();
            this.format = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // txtMask
            // 
            this.txtMask.Location = new System.Drawing.Point(102, 253);
            this.txtMask.Name = "txtMask";
            this.txtMask.Size = new System.Drawing.Size(362, 21);
            this.txtMask.TabIndex = 110;
            this.txtMask.TextChanged += new System.EventHandler(this.txtMask_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(337, 326);
            this.btnOK.Name = "btnOK";
            this.btnOK.Padding = new System.Windows.Forms.Padding(0, 0, 0, 20);
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 140;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(418, 326);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 150;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblMask
            // 
            this.lblMask.Location = new System.Drawing.Point(32, 251);
            this.lblMask.Name = "lblMask";
            this.lblMask.Size = new System.Drawing.Size(64, 23);
            this.lblMask.TabIndex = 100;
            this.lblMask.Text = "&Mask:";
            this.lblMask.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPreview
            // 
            this.txtPreview.Location = new System.Drawing.Point(102, 283);
            this.txtPreview.Name = "txtPreview";
            this.txtPreview.ReadOnly = true;
            this.txtPreview.Size = new System.Drawing.Size(362, 21);
            this.txtPreview.TabIndex = 130;
            // 
            // lblPreview
            // 
            this.lblPreview.Location = new System.Drawing.Point(32, 283);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(64, 23);
            this.lblPreview.TabIndex = 120;
            this.lblPreview.Text = "&Preview:";
            this.lblPreview.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lstMasks
            // 
            this.lstMasks.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
            this.lstMasks.AutoArrange = false;
            this.lstMasks.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstMasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.description,
            this.format});
            this.lstMasks.FullRowSelect = true;
            this.lstMasks.GridLines = true;
            this.lstMasks.Location = new System.Drawing.Point(12, 55);
            this.lstMasks.MultiSelect = false;
            this.lstMasks.Name = "lstMasks";
            this.lstMasks.Size = new System.Drawing.Size(481, 192);
            this.lstMasks.TabIndex = 90;
            this.lstMasks.UseCompatibleStateImageBehavior = false;
            this.lstMasks.View = System.Windows.Forms.View.Details;
            this.lstMasks.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstMasks_ColumnClick);
            this.lstMasks.SelectedIndexChanged += new System.EventHandler(this.lstMasks_SelectedIndexChanged);
            // 
            // description
            // 
            this.description.Text = "Description";
            this.description.Width = 202;
            // 
            // format
            // 
            this.format.Text = "Data Format";
            this.format.Width = 265;
            // 
            // MaskEditorDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lstMasks);
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.txtPreview);
            this.Controls.Add(this.txtMask);
            this.Controls.Add(this.lblMask);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "MaskEditorDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configuration Wizard";
            this.Load += new System.EventHandler(this.MaskEditorDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void lstMasks_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateMask();
        }

        private void UpdateMask()
        {
            if (lstMasks.SelectedItems.Count > 0)
            {
                // MultiSelect is off, so the first selected index is the only one.
                System.Windows.Forms.ListViewItem item = lstMasks.Items[lstMasks.SelectedIndices[0]];
                Descriptor descriptor = predefinedMasks.FindByMask((string)item.Tag);
                // Picking the custom row keeps whatever mask is already typed.
                if (descriptor.Value != "custom")
                {
                    txtMask.Text = descriptor.Value;
                }
            }
        }

        private void lstMasks_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            switch (maskSortOrder)
            {
                case System.Windows.Forms.SortOrder.None:
                case System.Windows.Forms.SortOrder.Descending:
                    maskSortOrder = System.Windows.Forms.SortOrder.Ascending;
                    break;
                case System.Windows.Forms.SortOrder.Ascending:
                    maskSortOrder = System.Windows.Forms.SortOrder.Descending;
                    break;
            }

            // Column 0 sorts by description and any other column by sample, and the rows are then
            // rebuilt to show the new order.
            predefinedMasks.Sort(new MaskDescriptorComparer(e.Column == 0, maskSortOrder));
            PopulateMasks();
        }

        public string Mask
        {
            get { return txtMask.Text; }
        }

        private void SelectMask()
        {
            // Look up mask in collection
            Descriptor item = predefinedMasks.FindByMask(txtMask.Text);
            // A mask with no exact match in the collection falls back to the last row of the list.
            if (item != null)
            {
                SelectListViewItem(lstMasks.Items[predefinedMasks.IndexOf(item)]);
                return;
            }

            // Not found - select custom
            SelectCustomMask();
        }

        private void SelectListViewItem(System.Windows.Forms.ListViewItem itemToSelect)
        {
            itemToSelect.Selected = true;
            itemToSelect.Focused = true;
            itemToSelect.EnsureVisible();
        }

        private void SelectCustomMask()
        {
            SelectListViewItem(lstMasks.Items[lstMasks.Items.Count - 1]);
        }

        private void txtMask_TextChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        protected virtual void UpdatePreview()
        {
            RadMaskedTextBox mtb = Component as RadMaskedTextBox;
            // The mask is written to the component first so that its Prompt reflects the new mask
            // for the preview.
            mtb.Mask = txtMask.Text;
            txtPreview.Text = mtb.Prompt;
        }

        private void MaskEditorDialog_Load(object sender, EventArgs e)
        {
            // Runs on Load, after the rows exist. The resulting selection change re-enters
            // UpdateMask, which writes the same mask text back.
            SelectMask();
        }
    }
}
