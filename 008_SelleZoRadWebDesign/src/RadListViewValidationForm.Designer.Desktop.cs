/*
 * Declares the validation dialog's controls and lays them out. An enable check box toggles two
 * text boxes, one for the validation group and one for the commands to validate. The OK and Cancel
 * buttons carry DialogResult values that close the modal dialog with that result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadListViewValidationForm
    {
        protected FlatItemEditorImageButton btnCancel;
        protected FlatItemEditorImageButton btnOK;
        private IContainer components;
        private GroupBox groupBox1;
        private CheckBox chbValidationEnabled;
        private Label lblCommandsToValidate;
        private TextBox txtCommandsToValidate;
        private Label lblValidationGroup;
        private TextBox txtValidationGroup;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose and only if it was
            // ever created.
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chbValidationEnabled = new System.Windows.Forms.CheckBox();
            this.txtValidationGroup = new System.Windows.Forms.TextBox();
            this.lblValidationGroup = new System.Windows.Forms.Label();
            this.lblCommandsToValidate = new System.Windows.Forms.Label();
            this.txtCommandsToValidate = new System.Windows.Forms.TextBox();
            this.btnCancel = new FlatItemEditorImageButton();
            this.btnOK = new FlatItemEditorImageButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.FromArgb(212, 212, 195);
            this.groupBox1.Controls.Add(this.lblCommandsToValidate);
            this.groupBox1.Controls.Add(this.txtCommandsToValidate);
            this.groupBox1.Controls.Add(this.lblValidationGroup);
            this.groupBox1.Controls.Add(this.txtValidationGroup);
            this.groupBox1.Controls.Add(this.chbValidationEnabled);
            this.groupBox1.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.groupBox1.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(228, 151);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // chbValidationEnabled
            // 
            this.chbValidationEnabled.AutoSize = true;
            this.chbValidationEnabled.Location = new System.Drawing.Point(13, 20);
            this.chbValidationEnabled.Name = "chbValidationEnabled";
            this.chbValidationEnabled.Size = new System.Drawing.Size(118, 18);
            this.chbValidationEnabled.TabIndex = 0;
            this.chbValidationEnabled.Text = "Enable Validation";
            this.chbValidationEnabled.UseVisualStyleBackColor = true;
            this.chbValidationEnabled.CheckedChanged += new System.EventHandler(this.chbValidationEnabled_CheckedChanged);
            // 
            // txtValidationGroup
            // 
            this.txtValidationGroup.Enabled = false;
            this.txtValidationGroup.Location = new System.Drawing.Point(32, 67);
            this.txtValidationGroup.Name = "txtValidationGroup";
            this.txtValidationGroup.Size = new System.Drawing.Size(172, 20);
            this.txtValidationGroup.TabIndex = 1;
            // 
            // lblValidationGroup
            // 
            this.lblValidationGroup.AutoSize = true;
            this.lblValidationGroup.Location = new System.Drawing.Point(10, 50);
            this.lblValidationGroup.Name = "lblValidationGroup";
            this.lblValidationGroup.Size = new System.Drawing.Size(100, 14);
            this.lblValidationGroup.TabIndex = 2;
            this.lblValidationGroup.Text = "Validation Group:";
            // 
            // lblCommandsToValidate
            // 
            this.lblCommandsToValidate.AutoSize = true;
            this.lblCommandsToValidate.Location = new System.Drawing.Point(12, 90);
            this.lblCommandsToValidate.Name = "lblCommandsToValidate";
            this.lblCommandsToValidate.Size = new System.Drawing.Size(134, 14);
            this.lblCommandsToValidate.TabIndex = 4;
            this.lblCommandsToValidate.Text = "Commands to Validate:";
            // 
            // txtCommandsToValidate
            // 
            this.txtCommandsToValidate.Enabled = false;
            this.txtCommandsToValidate.Location = new System.Drawing.Point(32, 107);
            this.txtCommandsToValidate.Name = "txtCommandsToValidate";
            this.txtCommandsToValidate.Size = new System.Drawing.Size(172, 20);
            this.txtCommandsToValidate.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImageSrc = "cancel.png";
            this.btnCancel.ClickImageSrc = "cancelPress.png";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.DisabledImageSrc = null;
            this.btnCancel.HoverImageSrc = "cancelHover.png";
            this.btnCancel.Location = new System.Drawing.Point(131, 157);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(97, 24);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.BackgroundImageSrc = "ok.png";
            this.btnOK.ClickImageSrc = "okPress.png";
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.DisabledImageSrc = null;
            this.btnOK.HoverImageSrc = "okHover.png";
            this.btnOK.Location = new System.Drawing.Point(28, 157);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(97, 24);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "Ok";
            // 
            // RadListViewValidationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(212, 212, 195);
            this.ClientSize = new System.Drawing.Size(232, 186);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOK);
            this.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RadListViewValidationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Activated += new System.EventHandler(this.RadListViewAdvancedLayoutForm_Activated);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
