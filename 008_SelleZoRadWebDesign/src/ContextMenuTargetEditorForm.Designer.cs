namespace SelleZo.Rad.Web.Design
{
    partial class ContextMenuTargetEditorForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContextMenuTargetEditorForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gridTargetProperties = new System.Windows.Forms.PropertyGrid();
            this.listTargets = new System.Windows.Forms.ListBox();
            this.lblTargets = new System.Windows.Forms.Label();
            this.lblProperties = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.productLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.productNameLabel = new System.Windows.Forms.Label();
            this.addControlTargetButton = new ControlItemEditorImageButton();
            this.addElementTargetButton = new ControlItemEditorImageButton();
            this.addTagNameTargetButton = new ControlItemEditorImageButton();
            this.addDocumentTargetButton = new ControlItemEditorImageButton();
            this.removeButton = new ControlItemEditorImageButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.productLogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(368, 429);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(93, 27);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(480, 429);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(93, 27);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gridTargetProperties
            // 
            this.gridTargetProperties.CommandsForeColor = System.Drawing.SystemColors.ControlText;
            this.gridTargetProperties.Location = new System.Drawing.Point(296, 86);
            this.gridTargetProperties.Name = "gridTargetProperties";
            this.gridTargetProperties.Size = new System.Drawing.Size(299, 337);
            this.gridTargetProperties.TabIndex = 6;
            this.gridTargetProperties.ViewBackColor = System.Drawing.SystemColors.Control;
            // 
            // listTargets
            // 
            this.listTargets.BackColor = System.Drawing.SystemColors.Control;
            this.listTargets.FormattingEnabled = true;
            this.listTargets.Location = new System.Drawing.Point(12, 120);
            this.listTargets.Name = "listTargets";
            this.listTargets.Size = new System.Drawing.Size(262, 303);
            this.listTargets.TabIndex = 7;
            this.listTargets.SelectedIndexChanged += new System.EventHandler(this.listTargets_SelectedIndexChanged);
            // 
            // lblTargets
            // 
            this.lblTargets.AutoSize = true;
            this.lblTargets.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTargets.Location = new System.Drawing.Point(12, 60);
            this.lblTargets.Name = "lblTargets";
            this.lblTargets.Size = new System.Drawing.Size(51, 15);
            this.lblTargets.TabIndex = 8;
            this.lblTargets.Text = "&Targets:";
            this.lblTargets.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblProperties
            // 
            this.lblProperties.AutoSize = true;
            this.lblProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblProperties.Location = new System.Drawing.Point(296, 60);
            this.lblProperties.Name = "lblProperties";
            this.lblProperties.Size = new System.Drawing.Size(63, 15);
            this.lblProperties.TabIndex = 10;
            this.lblProperties.Text = "&Properties";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.Color.FromArgb(45, 45, 48);
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(490, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(105, 24);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // productLogoPictureBox
            // 
            this.productLogoPictureBox.Location = new System.Drawing.Point(12, 14);
            this.productLogoPictureBox.Name = "productLogoPictureBox";
            this.productLogoPictureBox.Size = new System.Drawing.Size(16, 16);
            this.productLogoPictureBox.TabIndex = 4;
            this.productLogoPictureBox.TabStop = false;
            // 
            // productNameLabel
            // 
            this.productNameLabel.AutoSize = true;
            this.productNameLabel.BackColor = System.Drawing.Color.FromArgb(45, 45, 48);
            this.productNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.productNameLabel.ForeColor = System.Drawing.Color.White;
            this.productNameLabel.Location = new System.Drawing.Point(31, 14);
            this.productNameLabel.Name = "productNameLabel";
            this.productNameLabel.Size = new System.Drawing.Size(116, 17);
            this.productNameLabel.TabIndex = 4;
            this.productNameLabel.Text = "RadContextMenu";
            // 
            // addControlTargetButton
            // 
            this.addControlTargetButton.BackColor = System.Drawing.SystemColors.Control;
            this.addControlTargetButton.BackgroundImageSrc = "Control.png";
            this.addControlTargetButton.ClickImageSrc = "Control_Press.png";
            this.addControlTargetButton.DisabledImageSrc = "Control_Disabled.png";
            this.addControlTargetButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addControlTargetButton.HoverImageSrc = "Control_Hover.png";
            this.addControlTargetButton.Location = new System.Drawing.Point(12, 83);
            this.addControlTargetButton.Name = "addControlTargetButton";
            this.addControlTargetButton.Size = new System.Drawing.Size(25, 25);
            this.addControlTargetButton.TabIndex = 17;
            this.toolTip1.SetToolTip(this.addControlTargetButton, "Add control target.");
            this.addControlTargetButton.UseVisualStyleBackColor = false;
            this.addControlTargetButton.Click += new System.EventHandler(this.addControlTargetButton_Click);
            // 
            // addElementTargetButton
            // 
            this.addElementTargetButton.BackColor = System.Drawing.SystemColors.Control;
            this.addElementTargetButton.BackgroundImageSrc = "ID.png";
            this.addElementTargetButton.ClickImageSrc = "ID_Press.png";
            this.addElementTargetButton.DisabledImageSrc = "ID_Disabled.png";
            this.addElementTargetButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addElementTargetButton.HoverImageSrc = "ID_Hover.png";
            this.addElementTargetButton.Location = new System.Drawing.Point(43, 83);
            this.addElementTargetButton.Name = "addElementTargetButton";
            this.addElementTargetButton.Size = new System.Drawing.Size(25, 25);
            this.addElementTargetButton.TabIndex = 16;
            this.toolTip1.SetToolTip(this.addElementTargetButton, "Add element target.");
            this.addElementTargetButton.UseVisualStyleBackColor = false;
            this.addElementTargetButton.Click += new System.EventHandler(this.addElementTargetButton_Click);
            // 
            // addTagNameTargetButton
            // 
            this.addTagNameTargetButton.BackColor = System.Drawing.SystemColors.Control;
            this.addTagNameTargetButton.BackgroundImageSrc = "Tag.png";
            this.addTagNameTargetButton.ClickImageSrc = "Tag_Press.png";
            this.addTagNameTargetButton.DisabledImageSrc = "Tag_Disabled.png";
            this.addTagNameTargetButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addTagNameTargetButton.HoverImageSrc = "Tag_Hover.png";
            this.addTagNameTargetButton.Location = new System.Drawing.Point(74, 83);
            this.addTagNameTargetButton.Name = "addTagNameTargetButton";
            this.addTagNameTargetButton.Size = new System.Drawing.Size(25, 25);
            this.addTagNameTargetButton.TabIndex = 18;
            this.toolTip1.SetToolTip(this.addTagNameTargetButton, "Add tag name target.");
            this.addTagNameTargetButton.UseVisualStyleBackColor = false;
            this.addTagNameTargetButton.Click += new System.EventHandler(this.addTagNameTargetButton_Click);
            // 
            // addDocumentTargetButton
            // 
            this.addDocumentTargetButton.BackColor = System.Drawing.SystemColors.Control;
            this.addDocumentTargetButton.BackgroundImageSrc = "Document.png";
            this.addDocumentTargetButton.ClickImageSrc = "Document_Press.png";
            this.addDocumentTargetButton.DisabledImageSrc = "Document_Disabled.png";
            this.addDocumentTargetButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addDocumentTargetButton.HoverImageSrc = "Document_Hover.png";
            this.addDocumentTargetButton.Location = new System.Drawing.Point(105, 83);
            this.addDocumentTargetButton.Name = "addDocumentTargetButton";
            this.addDocumentTargetButton.Size = new System.Drawing.Size(25, 25);
            this.addDocumentTargetButton.TabIndex = 19;
            this.toolTip1.SetToolTip(this.addDocumentTargetButton, "Add document target.");
            this.addDocumentTargetButton.UseVisualStyleBackColor = false;
            this.addDocumentTargetButton.Click += new System.EventHandler(this.addDocumentTargetButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.BackColor = System.Drawing.SystemColors.Control;
            this.removeButton.BackgroundImageSrc = "remove.png";
            this.removeButton.ClickImageSrc = "removePress.png";
            this.removeButton.DisabledImageSrc = null;
            this.removeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.removeButton.HoverImageSrc = "removeHover.png";
            this.removeButton.Location = new System.Drawing.Point(136, 83);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(25, 25);
            this.removeButton.TabIndex = 13;
            this.toolTip1.SetToolTip(this.removeButton, "Remove target.");
            this.removeButton.UseVisualStyleBackColor = false;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // ContextMenuTargetEditorForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(600, 465);
            this.Controls.Add(this.productNameLabel);
            this.Controls.Add(this.productLogoPictureBox);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblProperties);
            this.Controls.Add(this.lblTargets);
            this.Controls.Add(this.listTargets);
            this.Controls.Add(this.gridTargetProperties);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.addControlTargetButton);
            this.Controls.Add(this.addElementTargetButton);
            this.Controls.Add(this.addTagNameTargetButton);
            this.Controls.Add(this.addDocumentTargetButton);
            this.Controls.Add(this.removeButton);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ContextMenuTargetEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Target Editor";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.productLogoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.PropertyGrid gridTargetProperties;
        private System.Windows.Forms.ListBox listTargets;
        private System.Windows.Forms.Label lblTargets;
        private System.Windows.Forms.Label lblProperties;
        protected System.Windows.Forms.PictureBox productLogoPictureBox;
        protected System.Windows.Forms.Label productNameLabel;
        protected System.Windows.Forms.PictureBox pictureBox1;
        protected ControlItemEditorImageButton addControlTargetButton;
        protected ControlItemEditorImageButton addElementTargetButton;
        protected ControlItemEditorImageButton addTagNameTargetButton;
        protected ControlItemEditorImageButton addDocumentTargetButton;
        protected ControlItemEditorImageButton removeButton;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
