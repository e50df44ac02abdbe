namespace SelleZo.Rad.Web.Design
{
	partial class NodesLayout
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
			this.singleExpandPathCheckBoxControl = new SelleZo.Rad.Web.Design.CheckBoxControl();
			this.nodeEditingCheckBoxControl = new SelleZo.Rad.Web.Design.CheckBoxControl();
			this.multipleSelectCheckBoxControl = new SelleZo.Rad.Web.Design.CheckBoxControl();
			this.SuspendLayout();
			// 
			// singleExpandPathCheckBoxControl
			// 
			this.singleExpandPathCheckBoxControl.DemoNavigateUrl = "http://demos.telerik.com/aspnet-ajax/TreeView/Examples/Functionality/SingleExpandPa" +
				"th/DefaultCS.aspx";
			this.singleExpandPathCheckBoxControl.Location = new System.Drawing.Point(6, 6);
			this.singleExpandPathCheckBoxControl.MoreInfoNavigateUrl = "http://www.telerik.com/help/aspnet-ajax/tree_serverexpandpath.html";
			this.singleExpandPathCheckBoxControl.Name = "singleExpandPathCheckBoxControl";
			this.singleExpandPathCheckBoxControl.PropertyName = "SingleExpandPath";
			this.singleExpandPathCheckBoxControl.ShowDemoLink = true;
			this.singleExpandPathCheckBoxControl.ShowMoreInfoLink = true;
			this.singleExpandPathCheckBoxControl.Size = new System.Drawing.Size(125, 48);
			this.singleExpandPathCheckBoxControl.TabIndex = 0;
			this.singleExpandPathCheckBoxControl.Text = "Single Expand Path";
			// 
			// nodeEditingCheckBoxControl
			// 
			this.nodeEditingCheckBoxControl.DemoNavigateUrl = "http://demos.telerik.com/aspnet-ajax/TreeView/Examples/Functionality/NodeEditing/D" +
				"efaultCS.aspx";
			this.nodeEditingCheckBoxControl.Location = new System.Drawing.Point(6, 102);
			this.nodeEditingCheckBoxControl.Name = "nodeEditingCheckBoxControl";
			this.nodeEditingCheckBoxControl.PropertyName = "AllowNodeEditing";
			this.nodeEditingCheckBoxControl.ShowDemoLink = true;
			this.nodeEditingCheckBoxControl.ShowMoreInfoLink = false;
			this.nodeEditingCheckBoxControl.Size = new System.Drawing.Size(125, 48);
			this.nodeEditingCheckBoxControl.TabIndex = 1;
			this.nodeEditingCheckBoxControl.Text = "Node Editing";
			// 
			// multipleSelectCheckBoxControl
			// 
			this.multipleSelectCheckBoxControl.DemoNavigateUrl = "http://demos.telerik.com/aspnet-ajax/TreeView/Examples/Functionality/MultipleSelec" +
				"t/DefaultCS.aspx";
			this.multipleSelectCheckBoxControl.Location = new System.Drawing.Point(6, 54);
			this.multipleSelectCheckBoxControl.MoreInfoNavigateUrl = "http://www.telerik.com/help/aspnet-ajax/tree_usabilitymultiplenodes.html";
			this.multipleSelectCheckBoxControl.Name = "multipleSelectCheckBoxControl";
			this.multipleSelectCheckBoxControl.PropertyName = "MultipleSelect";
			this.multipleSelectCheckBoxControl.ShowDemoLink = true;
			this.multipleSelectCheckBoxControl.ShowMoreInfoLink = true;
			this.multipleSelectCheckBoxControl.Size = new System.Drawing.Size(125, 48);
			this.multipleSelectCheckBoxControl.TabIndex = 1;
			this.multipleSelectCheckBoxControl.Text = "Multiple Select";
			// 
			// NodesLayout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.multipleSelectCheckBoxControl);
			this.Controls.Add(this.nodeEditingCheckBoxControl);
			this.Controls.Add(this.singleExpandPathCheckBoxControl);
			this.Name = "NodesLayout";
			this.ResumeLayout(false);

		}

		#endregion

		private CheckBoxControl singleExpandPathCheckBoxControl;
		private CheckBoxControl nodeEditingCheckBoxControl;
		private CheckBoxControl multipleSelectCheckBoxControl;
	}
}
