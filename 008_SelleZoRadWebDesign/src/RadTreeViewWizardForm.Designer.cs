namespace SelleZo.Rad.Web.Design
{
	partial class RadTreeViewWizardForm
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.radTabPage1 = new RadTabPage();
			this.skinsAndAppearance = new SelleZo.Rad.Web.Design.SkinsAndAppearance();
			this.radTabPage2 = new RadTabPage();
			this.chooseDataSource1 = new SelleZo.Rad.Web.Design.ChooseDataSource();
			this.radTabPage3 = new RadTabPage();
			this.nodesLayout = new SelleZo.Rad.Web.Design.NodesLayout();
			this.tabControl.SuspendLayout();
			this.radTabPage1.SuspendLayout();
			this.radTabPage2.SuspendLayout();
			this.radTabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.radTabPage2);
			this.tabControl.Controls.Add(this.radTabPage1);
			this.tabControl.Controls.Add(this.radTabPage3);
			// 
			// radTabPage1
			// 
			this.radTabPage1.Controls.Add(this.skinsAndAppearance);
			this.radTabPage1.Location = new System.Drawing.Point(186, 1);
			this.radTabPage1.Name = "radTabPage1";
			this.radTabPage1.Size = new System.Drawing.Size(521, 328);
			this.radTabPage1.TabIndex = 0;
			this.radTabPage1.Text = "Skins And Appearance";
			// 
			// skinsAndAppearance
			// 
			this.skinsAndAppearance.Location = new System.Drawing.Point(0, 0);
			this.skinsAndAppearance.Name = "skinsAndAppearance";
			this.skinsAndAppearance.Size = new System.Drawing.Size(521, 328);
			this.skinsAndAppearance.TabIndex = 0;
			// 
			// radTabPage2
			// 
			this.radTabPage2.Controls.Add(this.chooseDataSource1);
			this.radTabPage2.Location = new System.Drawing.Point(186, 1);
			this.radTabPage2.Name = "radTabPage2";
			this.radTabPage2.Size = new System.Drawing.Size(521, 328);
			this.radTabPage2.TabIndex = 1;
			this.radTabPage2.Text = "Choose Data Source";
			// 
			// chooseDataSource1
			// 
			this.chooseDataSource1.Location = new System.Drawing.Point(0, 0);
			this.chooseDataSource1.Name = "chooseDataSource1";
			this.chooseDataSource1.Size = new System.Drawing.Size(521, 328);
			this.chooseDataSource1.TabIndex = 0;
			// 
			// radTabPage3
			// 
			this.radTabPage3.Controls.Add(this.nodesLayout);
			this.radTabPage3.Location = new System.Drawing.Point(186, 1);
			this.radTabPage3.Name = "radTabPage3";
			this.radTabPage3.Size = new System.Drawing.Size(521, 328);
			this.radTabPage3.TabIndex = 2;
			this.radTabPage3.Text = "Nodes Layout";
			// 
			// nodesLayout
			// 
			this.nodesLayout.Location = new System.Drawing.Point(0, 0);
			this.nodesLayout.Name = "nodesLayout";
			this.nodesLayout.Size = new System.Drawing.Size(521, 328);
			this.nodesLayout.TabIndex = 0;
			// 
			// RadTreeViewWizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(734, 426);
			this.Name = "RadTreeViewWizardForm";
			this.tabControl.ResumeLayout(false);
			this.radTabPage1.ResumeLayout(false);
			this.radTabPage2.ResumeLayout(false);
			this.radTabPage3.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private RadTabPage radTabPage1;
		private SkinsAndAppearance skinsAndAppearance;
		private RadTabPage radTabPage2;
		private ChooseDataSource chooseDataSource1;
		private RadTabPage radTabPage3;
		private NodesLayout nodesLayout;
	}
}
