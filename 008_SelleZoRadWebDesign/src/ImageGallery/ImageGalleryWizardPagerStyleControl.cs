/*
 * Pager-style wizard page: LoadSettings copies the gallery component's PagerStyle values into the
 * form controls, and Save writes the controls' values back to that same Settings object, so
 * LoadSettings must run before Save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design.ImageGallery
{
    public class ImageGalleryWizardPagerStyleControl : ImageGalleryWizardControl
    {
        private IContainer components;
        private CheckBox checkBoxShowPagerText;
        private Label labelPageButtonCount;
        private ComboBox comboBoxPosition;
        private Label labelPosition;
        private CheckBox checkBoxAlwaysVisible;
        private NumericUpDown numericUpDownPageButtonCount;
        private Label labelPagerTextFormat;
        private TextBox textBoxPagerTextFormat;
        private Label label1;

        /// <summary>
        /// Only LoadSettings assigns this, and Save reads it.
        /// </summary>
        private ImageGalleryPagerStyle Settings { get; set; }

        public ImageGalleryWizardPagerStyleControl()
        {
            InitializeComponent();
        }

        public override void LoadSettings()
        {
            Settings = ImageGalleryComponent.PagerStyle;

            PopulateComboFromEnum(comboBoxPosition, typeof(ImageGalleryPagerPosition), Settings.Position);
            // The designer sets no Minimum or Maximum, so the defaults of 0 to 100 apply, and a
            // stored count of 150 would throw ArgumentOutOfRangeException here.
            numericUpDownPageButtonCount.Value = Settings.PageButtonCount;
            textBoxPagerTextFormat.Text = Settings.PagerTextFormat;
            checkBoxAlwaysVisible.Checked = Settings.AlwaysVisible;
            checkBoxShowPagerText.Checked = Settings.ShowPagerText;
        }

        public override void Save()
        {
            // Parsing the selected item's text needs each combo item's ToString to match an
            // ImageGalleryPagerPosition member name, and a null SelectedItem throws here.
            Settings.Position = (ImageGalleryPagerPosition)Enum.Parse(typeof(ImageGalleryPagerPosition), comboBoxPosition.SelectedItem.ToString());
            // The control shows no decimal places by default, so this cast from decimal drops no
            // fraction.
            Settings.PageButtonCount = (Int32)numericUpDownPageButtonCount.Value;
            Settings.PagerTextFormat = textBoxPagerTextFormat.Text;
            Settings.AlwaysVisible = checkBoxAlwaysVisible.Checked;
            Settings.ShowPagerText = checkBoxShowPagerText.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxShowPagerText = new System.Windows.Forms.CheckBox();
            this.labelPageButtonCount = new System.Windows.Forms.Label();
            this.comboBoxPosition = new System.Windows.Forms.ComboBox();
            this.labelPosition = new System.Windows.Forms.Label();
            this.checkBoxAlwaysVisible = new System.Windows.Forms.CheckBox();
            this.numericUpDownPageButtonCount = new System.Windows.Forms.NumericUpDown();
            this.labelPagerTextFormat = new System.Windows.Forms.Label();
            this.textBoxPagerTextFormat = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPageButtonCount)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxShowPagerText
            // 
            this.checkBoxShowPagerText.AutoSize = true;
            this.checkBoxShowPagerText.Location = new System.Drawing.Point(22, 185);
            this.checkBoxShowPagerText.Name = "checkBoxShowPagerText";
            this.checkBoxShowPagerText.Size = new System.Drawing.Size(108, 17);
            this.checkBoxShowPagerText.TabIndex = 95;
            this.checkBoxShowPagerText.Text = "Show Pager Text";
            this.checkBoxShowPagerText.UseVisualStyleBackColor = true;
            // 
            // labelPageButtonCount
            // 
            this.labelPageButtonCount.AutoSize = true;
            this.labelPageButtonCount.Location = new System.Drawing.Point(19, 85);
            this.labelPageButtonCount.Name = "labelPageButtonCount";
            this.labelPageButtonCount.Size = new System.Drawing.Size(97, 13);
            this.labelPageButtonCount.TabIndex = 93;
            this.labelPageButtonCount.Text = "Page Button Count";
            // 
            // comboBoxPosition
            // 
            this.comboBoxPosition.FormattingEnabled = true;
            this.comboBoxPosition.Location = new System.Drawing.Point(131, 46);
            this.comboBoxPosition.Name = "comboBoxPosition";
            this.comboBoxPosition.Size = new System.Drawing.Size(136, 21);
            this.comboBoxPosition.TabIndex = 92;
            // 
            // labelPosition
            // 
            this.labelPosition.AutoSize = true;
            this.labelPosition.Location = new System.Drawing.Point(19, 49);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new System.Drawing.Size(44, 13);
            this.labelPosition.TabIndex = 91;
            this.labelPosition.Text = "Position";
            // 
            // checkBoxAlwaysVisible
            // 
            this.checkBoxAlwaysVisible.AutoSize = true;
            this.checkBoxAlwaysVisible.Location = new System.Drawing.Point(22, 153);
            this.checkBoxAlwaysVisible.Name = "checkBoxAlwaysVisible";
            this.checkBoxAlwaysVisible.Size = new System.Drawing.Size(92, 17);
            this.checkBoxAlwaysVisible.TabIndex = 89;
            this.checkBoxAlwaysVisible.Text = "Always Visible";
            this.checkBoxAlwaysVisible.UseVisualStyleBackColor = true;
            // 
            // numericUpDownPageButtonCount
            // 
            this.numericUpDownPageButtonCount.Location = new System.Drawing.Point(132, 83);
            this.numericUpDownPageButtonCount.Name = "numericUpDownPageButtonCount";
            this.numericUpDownPageButtonCount.Size = new System.Drawing.Size(136, 20);
            this.numericUpDownPageButtonCount.TabIndex = 97;
            // 
            // labelPagerTextFormat
            // 
            this.labelPagerTextFormat.AutoSize = true;
            this.labelPagerTextFormat.Location = new System.Drawing.Point(19, 121);
            this.labelPagerTextFormat.Name = "labelPagerTextFormat";
            this.labelPagerTextFormat.Size = new System.Drawing.Size(94, 13);
            this.labelPagerTextFormat.TabIndex = 98;
            this.labelPagerTextFormat.Text = "Pager Text Format";
            // 
            // textBoxPagerTextFormat
            // 
            this.textBoxPagerTextFormat.Location = new System.Drawing.Point(132, 118);
            this.textBoxPagerTextFormat.Name = "textBoxPagerTextFormat";
            this.textBoxPagerTextFormat.Size = new System.Drawing.Size(136, 20);
            this.textBoxPagerTextFormat.TabIndex = 99;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.label1.Location = new System.Drawing.Point(13, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 18);
            this.label1.TabIndex = 100;
            this.label1.Text = "Settings";
            // 
            // ImageGalleryWizardPagerStyleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxPagerTextFormat);
            this.Controls.Add(this.labelPagerTextFormat);
            this.Controls.Add(this.numericUpDownPageButtonCount);
            this.Controls.Add(this.checkBoxShowPagerText);
            this.Controls.Add(this.labelPageButtonCount);
            this.Controls.Add(this.comboBoxPosition);
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.checkBoxAlwaysVisible);
            this.Name = "ImageGalleryWizardPagerStyleControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPageButtonCount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
