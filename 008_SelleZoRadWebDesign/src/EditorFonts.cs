/*
 * Edits the RadEditor's FontNames list in the designer. Each font object is shown as one tree node
 * whose Tag holds the object and whose text is its Value. Label edits and grid edits keep Value
 * and the node text matched. Save clears FontNames and re-adds the tagged objects in tree order,
 * using the editor that Initialize or Load took from Component.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class EditorFonts : WizardCollectionEditor, IWizardPage
	{
		/// <summary>
		/// This field is protected rather than private, so subclasses can also reach it; it stays
		/// null until Initialize or Load runs.
		/// </summary>
		protected RadEditor editor;
		private IContainer components;
		public EditorFonts()
		{
			InitializeComponent();
		}

		#region IWizardPage Members

		public void Save()
		{
			// Clearing first means any font removed from the tree is also gone from the editor
			// after saving.
			editor.FontNames.Clear();
			foreach (TreeNode node in treeViewItems.Nodes)
			{
				EditorFont font = ((EditorFont)node.Tag);
				editor.FontNames.Add(font);
			}
		}

		public void Initialize()
		{			
			editor = (RadEditor) this.Component;
		}
		#endregion

		private void EditorFonts_Load(object sender, EventArgs e)
		{			
			editor = (RadEditor) this.Component;
			FillTreeNodes();
		}

		private void FillTreeNodes()
		{
			treeViewItems.Nodes.Clear();
			if(editor!=null)
			{
				foreach (EditorFont font in editor.FontNames)
				{
					// A font whose Value is empty is listed under a placeholder name.
					TreeNode node = new TreeNode(String.IsNullOrEmpty(font.Value) ? "EditorFont" : font.Value);
					node.Tag = font;
					treeViewItems.Nodes.Add(node);
				}
			}
		}

		private void treeViewItems_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			if(e.Label!=String.Empty && e.Label!=null)
			{
				((EditorFont) e.Node.Tag).Value = e.Label;
				e.Node.Text = e.Label;
				propertyGrid.SelectedObject = ((EditorFont) e.Node.Tag);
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
			EditorFont font = new EditorFont(); 
			// Value and the node text start out identical, so a new font that is saved without
			// being edited keeps the name the tree showed.
			font.Value = "New EditorFont";
			node.Tag = font;
			node.Text = "New EditorFont";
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
			// EditorFonts
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "EditorFonts";
			this.Load += new System.EventHandler(this.EditorFonts_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
