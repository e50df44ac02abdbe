/*
 * Edits the RealFontSizes list of the RadEditor taken from Component, as a tree where each node
 * holds one size object in its Tag and shows its Value, such as "12px". A node rename sets Value,
 * and a Value change in the grid updates the selected node's text. Save rebuilds RealFontSizes
 * from the node tags in tree order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class EditorRealFontSizes : WizardCollectionEditor, IWizardPage
	{
		private RadEditor editor;
		private IContainer components;
		public EditorRealFontSizes()
		{
			InitializeComponent();
		}
		#region IWizardPage Members

		public void Save()
		{
			// The list is emptied before the nodes are re-added, so sizes deleted from the tree
			// disappear from the editor.
			editor.RealFontSizes.Clear();
			foreach (TreeNode node in treeViewItems.Nodes)
			{
				EditorRealFontSize RealFontSize = ((EditorRealFontSize)node.Tag);
				editor.RealFontSizes.Add(RealFontSize);
			}
		}

		public void Initialize()
		{
			editor = (RadEditor) this.Component;
		}
		#endregion

		private void EditorRealFontSizes_Load(object sender, EventArgs e)
		{
			editor = (RadEditor) this.Component;
			FillTreeNodes();
		}

		private void FillTreeNodes()
		{
			treeViewItems.Nodes.Clear();
			if(editor!=null)
			{
				foreach (EditorRealFontSize RealFontSize in editor.RealFontSizes)
				{
					// An empty Value is displayed as "12px" even though the object still holds
					// nothing until the user edits it.
					TreeNode node = new TreeNode(String.IsNullOrEmpty(RealFontSize.Value) ? "12px" : RealFontSize.Value);
					node.Tag = RealFontSize;
					treeViewItems.Nodes.Add(node);
				}
			}
		}

		private void treeViewItems_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// A null or empty label cancels the rename, leaving both Value and the node text as
			// they were.
			if(e.Label!=String.Empty && e.Label!=null)
			{
				((EditorRealFontSize) e.Node.Tag).Value = e.Label;
				e.Node.Text = e.Label;
				propertyGrid.SelectedObject = ((EditorRealFontSize) e.Node.Tag);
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
			EditorRealFontSize RealFontSize = new EditorRealFontSize();
			// New sizes start at "12px" in both the object and the node text, so an untouched new
			// size is saved with the value the tree showed.
			RealFontSize.Value = "12px";
			node.Tag = RealFontSize;
			node.Text = "12px";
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
			// EditorRealFontSizes
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "EditorRealFontSizes";
			this.Load += new System.EventHandler(this.EditorRealFontSizes_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
