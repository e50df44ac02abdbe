using System.Windows.Forms;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.Desktop;

namespace SelleZo.Rad.Web.Design
{
	public class RadWindowManagerWizardForm : WizardTabControl
	{
		private readonly RadWindowManagerDesigner designer;
		
		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private RadTabPage radTabPage1;
		private WindowsCollection windowsCollection1;
		private RadTabPage radTabPage2;
		private RadWindowManagerShortCuts radWindowManagerShortCuts1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.radTabPage1 = new RadTabPage();
			this.windowsCollection1 = new WindowsCollection();
			this.radTabPage2 = new RadTabPage();
			this.radWindowManagerShortCuts1 = new RadWindowManagerShortCuts();
			this.tabControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.radTabPage1.SuspendLayout();
			this.radTabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.radTabPage1);
			this.tabControl.Controls.Add(this.radTabPage2);
			// 
			// cancelFormButton
			// 
			this.cancelFormButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			// 
			// okButton
			// 
			this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			// 
			// applyButton
			// 
			this.applyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			// 
			// radTabPage1
			// 
			this.radTabPage1.Controls.Add(this.windowsCollection1);
			this.radTabPage1.Location = new System.Drawing.Point(186, 1);
			this.radTabPage1.Name = "radTabPage1";
			this.radTabPage1.Selected = true;
			this.radTabPage1.Size = new System.Drawing.Size(521, 328);
			this.radTabPage1.TabIndex = 0;
			this.radTabPage1.Text = "Windows";
			// 
			// windowsCollection1
			// 
			this.windowsCollection1.Location = new System.Drawing.Point(0, 0);
			this.windowsCollection1.Name = "windowsCollection1";
			this.windowsCollection1.Size = new System.Drawing.Size(521, 328);
			this.windowsCollection1.TabIndex = 0;
			// 
			// radTabPage2
			// 
			this.radTabPage2.Controls.Add(this.radWindowManagerShortCuts1);
			this.radTabPage2.Location = new System.Drawing.Point(186, 1);
			this.radTabPage2.Name = "radTabPage2";
			this.radTabPage2.Size = new System.Drawing.Size(521, 328);
			this.radTabPage2.TabIndex = 1;
			this.radTabPage2.Text = "Shortcuts";
			// 
			// radWindowManagerShortCuts1
			// 
			this.radWindowManagerShortCuts1.Location = new System.Drawing.Point(0, 0);
			this.radWindowManagerShortCuts1.Name = "radWindowManagerShortCuts1";
			this.radWindowManagerShortCuts1.Size = new System.Drawing.Size(521, 328);
			this.radWindowManagerShortCuts1.TabIndex = 0;
			// 
			// RadWindowManagerWizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.ClientSize = new System.Drawing.Size(734, 426);
			this.Name = "RadWindowManagerWizardForm";
			this.tabControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.radTabPage1.ResumeLayout(false);
			this.radTabPage2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		public override string Title
		{
			get { return "RadWindowManager"; }
		}
		
		public RadWindowManagerWizardForm(string selectedPage, RadWindowManagerDesigner designer) : 
			base(selectedPage, designer)
        {
            this.designer = designer;
           
			// Required for Windows Form Designer support
			this.InitializeComponent();					
        }
	}
}
