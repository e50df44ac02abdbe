namespace SelleZo.Rad.Web.Design
{
    partial class RadListViewLayoutControl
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
            this.button1 = new System.Windows.Forms.Button();
            this.previewPanel = new System.Windows.Forms.Panel();
            this.previewControl1 = new PreviewControl();
            this.layoutPanel = new System.Windows.Forms.Panel();
            this.lnkAdvancedSettings = new RadLinkButton();
            this.label2 = new System.Windows.Forms.Label();
            this.layoutsList = new System.Windows.Forms.ComboBox();
            this.skinPanel = new System.Windows.Forms.Panel();
            this.skinControl = new SkinControl();
            this.advancedSettingsPanel = new System.Windows.Forms.Panel();
            this.radListViewAdvancedLayoutControl1 = new RadListViewAdvancedLayoutControl();

            this.previewPanel.SuspendLayout();
            this.layoutPanel.SuspendLayout();
            this.skinPanel.SuspendLayout();
            this.advancedSettingsPanel.SuspendLayout();

            this.SuspendLayout();

            //button1
            this.button1.Location = new System.Drawing.Point(428, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(159, 27);
            this.button1.TabIndex = 2;
            this.button1.Text = "Choose a skin";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);

            // previewPanel
            this.previewPanel.Controls.Add(this.previewControl1);
            this.previewPanel.Location = new System.Drawing.Point(0, 0);
            this.previewPanel.Name = "previewPanel";
            this.previewPanel.Size = new System.Drawing.Size(595, 322);
            this.previewPanel.TabIndex = 4;

            // previewControl1
            this.previewControl1.LabelText = "Layout preview";
            this.previewControl1.Location = new System.Drawing.Point(3, 5);
            this.previewControl1.Margin = new System.Windows.Forms.Padding(0);
            this.previewControl1.Name = "previewControl1";
            this.previewControl1.PreviewCustomCss = null;
            this.previewControl1.Size = new System.Drawing.Size(588, 313);
            this.previewControl1.TabIndex = 0;

            //layoutPanel
            this.layoutPanel.Controls.Add(this.lnkAdvancedSettings);
            this.layoutPanel.Controls.Add(this.label2);
            this.layoutPanel.Controls.Add(this.layoutsList);
            this.layoutPanel.Controls.Add(this.button1);
            this.layoutPanel.Location = new System.Drawing.Point(5, 333);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.Size = new System.Drawing.Size(595, 42);
            this.layoutPanel.TabIndex = 6;

            //lnkAdvancedSettings
            this.lnkAdvancedSettings.AutoSize = true;
            this.lnkAdvancedSettings.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lnkAdvancedSettings.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(92)))), ((int)(((byte)(138)))), ((int)(((byte)(198)))));
            this.lnkAdvancedSettings.Location = new System.Drawing.Point(234, 9);
            this.lnkAdvancedSettings.Name = "lnkAdvancedSettings";
            this.lnkAdvancedSettings.Size = new System.Drawing.Size(105, 15);
            this.lnkAdvancedSettings.TabIndex = 8;
            this.lnkAdvancedSettings.TabStop = true;
            this.lnkAdvancedSettings.Text = "Advanced settings";
            this.lnkAdvancedSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAdvancedSettings_LinkClicked);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 15);
            this.label2.TabIndex = 7;
            this.label2.Text = "Layout:";
            // 
            // layoutsList
            // 
            this.layoutsList.FormattingEnabled = true;
            this.layoutsList.Location = new System.Drawing.Point(63, 6);
            this.layoutsList.Name = "layoutsList";
            this.layoutsList.Size = new System.Drawing.Size(164, 23);
            this.layoutsList.TabIndex = 6;
            this.layoutsList.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);

            // skinPanel
            this.skinPanel.Controls.Add(this.skinControl);
            this.skinPanel.Location = new System.Drawing.Point(0, 0);
            this.skinPanel.Name = "skinPanel";
            this.skinPanel.Size = new System.Drawing.Size(595, 321);
            this.skinPanel.TabIndex = 24;
            this.skinPanel.Visible = false;

            // skinControl
            this.skinControl.Location = new System.Drawing.Point(5, 5);
            this.skinControl.Margin = new System.Windows.Forms.Padding(0);
            this.skinControl.Name = "skinControl";
            this.skinControl.Size = new System.Drawing.Size(587, 316);
            this.skinControl.TabIndex = 0;
            this.skinControl.SelectedSkinChanged += new System.EventHandler<System.EventArgs>(this.skinControl_SelectedSkinChanged);

            // advancedSettingsPanel
            this.advancedSettingsPanel.Controls.Add(this.radListViewAdvancedLayoutControl1);
            this.advancedSettingsPanel.Location = new System.Drawing.Point(0, 0);
            this.advancedSettingsPanel.Name = "advancedSettingsPanel";
            this.advancedSettingsPanel.Size = new System.Drawing.Size(595, 322);
            this.advancedSettingsPanel.TabIndex = 1;
            this.advancedSettingsPanel.Visible = false;
            // 
            // radListViewAdvancedLayoutControl1
            // 
            this.radListViewAdvancedLayoutControl1.FloatedTileItemStyle = null;
            this.radListViewAdvancedLayoutControl1.Location = new System.Drawing.Point(0, 0);
            this.radListViewAdvancedLayoutControl1.Name = "radListViewAdvancedLayoutControl1";
            this.radListViewAdvancedLayoutControl1.Size = new System.Drawing.Size(595, 322);
            this.radListViewAdvancedLayoutControl1.TabIndex = 0;

            //Control
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.advancedSettingsPanel);
            this.Controls.Add(this.skinPanel);
            this.Controls.Add(this.previewPanel);
            this.Controls.Add(this.layoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadListViewLayoutControl";
            this.Size = new System.Drawing.Size(608, 378);

            this.previewPanel.ResumeLayout(false);
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            this.skinPanel.ResumeLayout(false);
            this.advancedSettingsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel previewPanel;
        private System.Windows.Forms.Panel layoutPanel;
        private System.Windows.Forms.Panel skinPanel;
        private SkinControl skinControl;
        private System.Windows.Forms.ComboBox layoutsList;
        private System.Windows.Forms.Label label2;
        private PreviewControl previewControl1;
        private SelleZo.Rad.Web.Design.RadLinkButton lnkAdvancedSettings;
        private System.Windows.Forms.Panel advancedSettingsPanel;
        private RadListViewAdvancedLayoutControl radListViewAdvancedLayoutControl1;
    }
}
