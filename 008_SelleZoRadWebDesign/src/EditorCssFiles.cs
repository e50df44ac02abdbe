/*
 * Edits the CssFiles collection of the RadEditor held in Component through a tree view and a
 * property grid. On Load, each file object becomes one node whose Tag holds that object and whose
 * text shows its Value. Renaming a node writes the new text into Value, and a Value change made in
 * the grid renames the selected node. Save rebuilds the editor's collection from the node tags, so
 * Initialize or Load must run first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class EditorCssFiles : WizardCollectionEditor, IWizardPage
	{
		private RadEditor editor;
		private IContainer components;
		public EditorCssFiles()
		{
			InitializeComponent();
		}

		#region IWizardPage Members

		public void Save()
		{
			// The collection is cleared before the nodes are re-added, so after saving it matches
			// the tree exactly, including the tree's order.
			editor.CssFiles.Clear();
			foreach (TreeNode node in treeViewItems.Nodes)
			{
				EditorCssFile cssFile = ((EditorCssFile)node.Tag);
				editor.CssFiles.Add(cssFile);
			}
		}

		public void Initialize()
		{
			editor = (RadEditor) this.Component;
		}
		#endregion

		private void EditorCssFiles_Load(object sender, EventArgs e)
		{
			editor = (RadEditor) this.Component;
			FillTreeNodes();
		}

		private void FillTreeNodes()
		{
			treeViewItems.Nodes.Clear();
			if(editor!=null)
			{
				foreach (EditorCssFile cssFile in editor.CssFiles)
				{
					// An empty Value is shown under a fixed placeholder text and is not changed.
					TreeNode node = new TreeNode(String.IsNullOrEmpty(cssFile.Value) ? "EditorCssFile" : cssFile.Value);
					node.Tag = cssFile;
					treeViewItems.Nodes.Add(node);
				}
			}
		}

		private void treeViewItems_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// The edit is refused when the label is null or empty, which keeps Value and the node
			// text from going blank.
			if(e.Label!=String.Empty && e.Label!=null)
			{
				((EditorCssFile) e.Node.Tag).Value = e.Label;
				e.Node.Text = e.Label;
				propertyGrid.SelectedObject = ((EditorCssFile) e.Node.Tag);
				propertyGrid.Update();
			}
			else
				e.CancelEdit=true;
		}

		private void propertyGrid_PropertyValueChanged(object s,
			PropertyValueChangedEventArgs e)
		{
			if(e.ChangedItem.Label=="Value")
			{
				treeViewItems.SelectedNode.Text = (string) e.ChangedItem.Value;
			}
		}

		protected override TreeNode CreateNewTreeNode()
		{
			TreeNode node = new TreeNode();
			EditorCssFile cssFile = new EditorCssFile();
			// Value is left as the new object sets it, while the node shows a fixed caption, so
			// the two can differ until the user renames the node.
			node.Tag = cssFile;
			node.Text = "New EditorCssFile";
			return node;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Control;
			this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
			// 
			// treeViewItems
			// 
			this.treeViewItems.BackColor = System.Drawing.SystemColors.Control;
			this.treeViewItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.treeViewItems.LineColor = System.Drawing.Color.Black;
			this.treeViewItems.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewItems_AfterLabelEdit);
			// 
			// EditorCssFiles
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "EditorCssFiles";
			this.Load += new System.EventHandler(this.EditorCssFiles_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
