namespace SelleZo.Rad.Web.Design
{
    partial class RadDataFormLayoutControl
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
            this.layoutsList = new System.Windows.Forms.ComboBox();
            this.previewControl1 = new SelleZo.Rad.Web.Design.PreviewControl();
            this.checkBoxRenderWrapper = new System.Windows.Forms.CheckBox();
            this.checkBoxLightweightRendering = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // layoutsList
            // 
            this.layoutsList.FormattingEnabled = true;
            this.layoutsList.Location = new System.Drawing.Point(3, 3);
            this.layoutsList.Name = "layoutsList";
            this.layoutsList.Size = new System.Drawing.Size(164, 23);
            this.layoutsList.TabIndex = 6;
            this.layoutsList.SelectedIndexChanged += new System.EventHandler(this.layoutsList_SelectedIndexChanged);
            // 
            // previewControl1
            // 
            this.previewControl1.LabelText = "Layout preview";
            this.previewControl1.Location = new System.Drawing.Point(3, 29);
            this.previewControl1.Margin = new System.Windows.Forms.Padding(0);
            this.previewControl1.Name = "previewControl1";
            this.previewControl1.PreviewCustomCss = null;
            this.previewControl1.Size = new System.Drawing.Size(594, 334);
            this.previewControl1.TabIndex = 0;
            // 
            // checkBoxRenderWrapper
            // 
            this.checkBoxRenderWrapper.AutoSize = true;
            this.checkBoxRenderWrapper.Location = new System.Drawing.Point(205, 5);
            this.checkBoxRenderWrapper.Name = "checkBoxRenderWrapper";
            this.checkBoxRenderWrapper.Size = new System.Drawing.Size(117, 19);
            this.checkBoxRenderWrapper.TabIndex = 7;
            this.checkBoxRenderWrapper.Text = "Render Wrapper";
            this.checkBoxRenderWrapper.UseVisualStyleBackColor = true;
            this.checkBoxRenderWrapper.CheckedChanged += new System.EventHandler(this.checkBoxRenderWrapper_CheckedChanged);
            // 
            // checkBoxLightweightRendering
            // 
            this.checkBoxLightweightRendering.AutoSize = true;
            this.checkBoxLightweightRendering.Checked = true;
            this.checkBoxLightweightRendering.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxLightweightRendering.Location = new System.Drawing.Point(352, 5);
            this.checkBoxLightweightRendering.Name = "checkBoxLightweightRendering";
            this.checkBoxLightweightRendering.Size = new System.Drawing.Size(192, 19);
            this.checkBoxLightweightRendering.TabIndex = 8;
            this.checkBoxLightweightRendering.Text = "Enable Lightweight Rendering";
            this.checkBoxLightweightRendering.UseVisualStyleBackColor = true;
            this.checkBoxLightweightRendering.CheckedChanged += new System.EventHandler(this.checkBoxLightweightRendering_CheckedChanged);
            // 
            // RadDataFormLayoutControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxLightweightRendering);
            this.Controls.Add(this.checkBoxRenderWrapper);
            this.Controls.Add(this.previewControl1);
            this.Controls.Add(this.layoutsList);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadDataFormLayoutControl";
            this.Size = new System.Drawing.Size(608, 378);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ComboBox layoutsList;
        private PreviewControl previewControl1;
        private System.Windows.Forms.CheckBox checkBoxRenderWrapper;
        private System.Windows.Forms.CheckBox checkBoxLightweightRendering;



    }
}
