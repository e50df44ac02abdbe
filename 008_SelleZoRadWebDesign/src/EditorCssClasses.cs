/*
 * Lets the user edit the CSS class list of the RadEditor that this wizard page is attached to,
 * using a tree of nodes and a property grid. Load and Initialize both take the editor from
 * Component, and Load then builds one node per class, storing the class object itself in the
 * node's Tag. Renaming a node in the tree and editing Name in the grid each update the other, so
 * the node text and the object stay in step. Save writes the Tag objects back into the editor, so
 * the editor must have been set first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class EditorCssClasses : WizardCollectionEditor, IWizardPage
	{
		private RadEditor editor;
		private IContainer components;
		public EditorCssClasses()
		{
			InitializeComponent();
		}
		#region IWizardPage Members

		public void Save()
		{
			// The collection is cleared and then rebuilt from the nodes in tree order, so deleted
			// nodes drop out and any reordering is kept.
			editor.CssClasses.Clear();
			foreach (TreeNode node in treeViewItems.Nodes)
			{
				EditorCssClass cssClass = ((EditorCssClass)node.Tag);
				editor.CssClasses.Add(cssClass);
			}
		}

		public void Initialize()
		{
			editor = (RadEditor) this.Component;
		}
		#endregion

		private void EditorCssClasses_Load(object sender, EventArgs e)
		{
			editor = (RadEditor) this.Component;
			FillTreeNodes();
		}

		private void FillTreeNodes()
		{
			treeViewItems.Nodes.Clear();
			if(editor!=null)
			{
				foreach (EditorCssClass cssClass in editor.CssClasses)
				{
					// A class with no Name shows a placeholder label, but its Name stays empty
					// until the user edits it.
					TreeNode node = new TreeNode(String.IsNullOrEmpty(cssClass.Name) ? "EditorCssClass" : cssClass.Name);
					node.Tag = cssClass;
					treeViewItems.Nodes.Add(node);
				}
			}
		}

		private void treeViewItems_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// A null label (the edit was abandoned) or an empty one cancels the edit, so both the
			// node text and Name keep their old values.
			if(e.Label!=String.Empty && e.Label!=null)
			{
				((EditorCssClass) e.Node.Tag).Name = e.Label;
				e.Node.Text = e.Label;
				propertyGrid.SelectedObject = ((EditorCssClass) e.Node.Tag);
				propertyGrid.Update();
			}
			else
				e.CancelEdit=true;
		}

		private void propertyGrid_PropertyValueChanged(object s,
			PropertyValueChangedEventArgs e)
		{
			// Only a change to Name is copied into the selected node's text; changes to other
			// properties leave the tree as it is.
			if(e.ChangedItem.Label=="Name")
			{
				treeViewItems.SelectedNode.Text = (string) e.ChangedItem.Value;
			}
		}

		protected override TreeNode CreateNewTreeNode()
		{
			TreeNode node = new TreeNode();
			EditorCssClass cssClass = new EditorCssClass();
			cssClass.Name = "NewEditorCssClass";
			node.Tag = cssClass;
			node.Text = "New EditorCssClass";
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
			// EditorCssClasses
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "EditorCssClasses";
			this.Load += new System.EventHandler(this.EditorCssClasses_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
