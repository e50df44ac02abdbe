namespace SelleZo.Rad.Web.Design
{
    partial class RadPersistenceManagerSettingsControl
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
            if (disposing && components != null)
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
            this.tvPersistedControls = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tvPersistedControls
            // 
            this.tvPersistedControls.BackColor = System.Drawing.SystemColors.Control;
            this.tvPersistedControls.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvPersistedControls.CheckBoxes = true;
            this.tvPersistedControls.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.tvPersistedControls.HideSelection = false;
            this.tvPersistedControls.Location = new System.Drawing.Point(15, 46);
            this.tvPersistedControls.Name = "tvPersistedControls";
            this.tvPersistedControls.Size = new System.Drawing.Size(262, 394);
            this.tvPersistedControls.TabIndex = 3;
            this.tvPersistedControls.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvPersistedControls_AfterCheck);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(242, 39);
            this.label1.TabIndex = 6;
            this.label1.Text = "Select the controls that will be persisted";
            // 
            // RadPersistenceManagerSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvPersistedControls);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadPersistenceManagerSettingsControl";
            this.Size = new System.Drawing.Size(292, 452);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView tvPersistedControls;
        private System.Windows.Forms.Label label1;
    }
}
