namespace SelleZo.Rad.Web.Design
{
	partial class ChooseDataSource
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.dataSourceComboBoxControl = new SelleZo.Rad.Web.Design.DataSourceComboBoxControl();
			this.SuspendLayout();
			// 
			// dataSourceComboBoxControl
			// 
			this.dataSourceComboBoxControl.Location = new System.Drawing.Point(3, 3);
			this.dataSourceComboBoxControl.Name = "dataSourceComboBoxControl";
			this.dataSourceComboBoxControl.Size = new System.Drawing.Size(150, 69);
			this.dataSourceComboBoxControl.TabIndex = 0;
			this.dataSourceComboBoxControl.SelectedIndexChanged += new System.EventHandler(this.dataSourceComboBoxControl_SelectedIndexChanged);
			// 
			// ChooseDataSource
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.dataSourceComboBoxControl);
			this.Name = "ChooseDataSource";
			this.ResumeLayout(false);
		}

		#endregion

		private DataSourceComboBoxControl dataSourceComboBoxControl;
	}
}
