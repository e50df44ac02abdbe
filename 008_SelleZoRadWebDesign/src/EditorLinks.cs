/*
 * Edits the Links collection of the RadEditor taken from Component, showing each link as one tree
 * node whose text is its Name and whose Tag is the link object. A rename in the tree is written
 * into Name, and the property grid is pointed at the link. A Name change made in the grid is
 * copied into the selected node's text. Save replaces the editor's Links with the tagged objects,
 * following the tree's order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class EditorLinks : WizardCollectionEditor, IWizardPage
	{
		private RadEditor editor;
		private IContainer components;
		public EditorLinks()
		{
			InitializeComponent();
		}

		#region IWizardPage Members

		public void Save()
		{
			// Rebuilding the list from scratch keeps additions, deletions and the node order
			// exactly as the tree shows them.
			editor.Links.Clear();
			foreach (TreeNode node in treeViewItems.Nodes)
			{
				EditorLink link = ((EditorLink) node.Tag);
				editor.Links.Add(link);
			}
		}

		public void Initialize()
		{
			editor = (RadEditor) this.Component;
		}
		#endregion

		private void EditorLinks_Load(object sender, EventArgs e)
		{
			editor = (RadEditor) this.Component;
			FillTreeNodes();
		}

		private void FillTreeNodes()
		{
			treeViewItems.Nodes.Clear();
			if(editor!=null)
			{
				foreach (EditorLink link in editor.Links)
				{
					// A link with no Name is listed under a fixed placeholder.
					TreeNode node = new TreeNode(String.IsNullOrEmpty(link.Name) ? "EditorLink" : link.Name);
					node.Tag = link;
					treeViewItems.Nodes.Add(node);
				}
			}
		}

		private void treeViewItems_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// A null or empty label cancels the edit, so no link is left with a blank Name.
			if(e.Label!=String.Empty && e.Label!=null)
			{
				((EditorLink) e.Node.Tag).Name = e.Label;
				e.Node.Text = e.Label;
				propertyGrid.SelectedObject = ((EditorLink) e.Node.Tag);
				propertyGrid.Update();
			}
			else
				e.CancelEdit=true;
		}

		private void propertyGrid_PropertyValueChanged(object s,
			PropertyValueChangedEventArgs e)
		{
			if(e.ChangedItem.Label=="Name")
			{
				// The cast assumes that the changed Name value is a string.
				treeViewItems.SelectedNode.Text = (string) e.ChangedItem.Value;
			}
		}

		protected override TreeNode CreateNewTreeNode()
		{
			TreeNode node = new TreeNode();
			EditorLink link = new EditorLink();
			link.Name = "New EditorLink";
			node.Tag = link;
			node.Text = "New EditorLink";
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
			this.treeViewItems.LineColor = System.Drawing.Color.Black;
			this.treeViewItems.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewItems_AfterLabelEdit);
			// 
			// EditorLinks
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "EditorLinks";
			this.Load += new System.EventHandler(this.EditorLinks_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
