namespace SelleZo.Rad.Web.Design
{
    partial class HtmlChartTypePage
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
            this.panelTypesPreview = new System.Windows.Forms.Panel();
            this.cbLayout = new System.Windows.Forms.ComboBox();
            this.labelLayout = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // panelTypesPreview
            // 
            this.panelTypesPreview.AutoScroll = true;
            this.panelTypesPreview.Location = new System.Drawing.Point(0, 39);
            this.panelTypesPreview.Name = "panelTypesPreview";
            this.panelTypesPreview.Size = new System.Drawing.Size(521, 292);
            this.panelTypesPreview.TabIndex = 0;
            this.panelTypesPreview.MouseEnter += new System.EventHandler(this.panelTypesPreview_MouseEnter);
            // 
            // cbLayout
            // 
            this.cbLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLayout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbLayout.FormattingEnabled = true;
            this.cbLayout.Location = new System.Drawing.Point(65, 10);
            this.cbLayout.Name = "cbLayout";
            this.cbLayout.Size = new System.Drawing.Size(121, 23);
            this.cbLayout.TabIndex = 0;
            this.cbLayout.SelectedIndexChanged += new System.EventHandler(this.cbLayout_SelectedIndexChanged);
            // 
            // labelLayout
            // 
            this.labelLayout.AutoSize = true;
            this.labelLayout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLayout.Location = new System.Drawing.Point(15, 10);
            this.labelLayout.Name = "labelLayout";
            this.labelLayout.Size = new System.Drawing.Size(46, 15);
            this.labelLayout.TabIndex = 1;
            this.labelLayout.Text = "Layout:";
            // 
            // HtmlChartTypePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.labelLayout);
            this.Controls.Add(this.cbLayout);
            this.Controls.Add(this.panelTypesPreview);
            this.Name = "HtmlChartTypePage";
            this.Load += new System.EventHandler(this.HtmlChartTypePage_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panelTypesPreview;
        private System.Windows.Forms.ComboBox cbLayout;
        private System.Windows.Forms.Label labelLayout;


    }
}
