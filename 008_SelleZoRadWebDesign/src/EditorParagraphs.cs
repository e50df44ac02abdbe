/*
 * Edits the Paragraphs collection of a RadEditor through a tree of nodes, each of which carries
 * one paragraph object in its Tag and shows that paragraph's Title. Load swaps the editor for the
 * Component being designed and fills the tree. Tree renames and Title edits in the grid are
 * mirrored both ways. Save clears the editor's Paragraphs and adds back the tagged objects in tree
 * order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class EditorParagraphs : WizardCollectionEditor, IWizardPage
	{
		private IContainer components;
		/// <summary>
		/// This field begins as a fresh RadEditor and is replaced by the designed component once
		/// Initialize or Load runs, so Save works on that component only after one of them has run.
		/// </summary>
		private RadEditor editor = new RadEditor();
		public EditorParagraphs()
		{
			InitializeComponent();
		}

		#region IWizardPage Members

		public void Save()
		{
			// Clearing before re-adding makes the saved collection match the tree's nodes one for
			// one.
			editor.Paragraphs.Clear();

			foreach (TreeNode node in treeViewItems.Nodes)
			{
				EditorParagraph par = ((EditorParagraph)node.Tag);
				editor.Paragraphs.Add(par);
			}
		}

		public void Initialize()
		{
			editor = (RadEditor) this.Component;
		}
		#endregion

		private void EditorParagraphs_Load(object sender, EventArgs e)
		{
			editor = (RadEditor) this.Component;
			FillTreeNodes();
		}

		private void FillTreeNodes()
		{
			treeViewItems.Nodes.Clear();
			if(editor!=null)
			{
				foreach (EditorParagraph par in editor.Paragraphs)
				{
					// An untitled paragraph is shown under a placeholder label, and its Title
					// stays empty.
					TreeNode node = new TreeNode(String.IsNullOrEmpty(par.Title) ? "EditorParagraph" : par.Title);
					node.Tag = par;
					treeViewItems.Nodes.Add(node);
				}
			}
		}

		private void treeViewItems_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			if(e.Label!=String.Empty && e.Label!=null)
			{
				((EditorParagraph) e.Node.Tag).Title = e.Label;
				e.Node.Text = e.Label;
				propertyGrid.SelectedObject = ((EditorParagraph) e.Node.Tag);
				propertyGrid.Update();
			}
			else
				e.CancelEdit=true;
		}

		private void propertyGrid_PropertyValueChanged(object s,
			PropertyValueChangedEventArgs e)
		{
			// Only the Title property is tied to the node text; other properties are not shown in
			// the tree.
			if(e.ChangedItem.Label=="Title")
			{
				treeViewItems.SelectedNode.Text = (string) e.ChangedItem.Value;
			}
		}

		protected override TreeNode CreateNewTreeNode()
		{
			TreeNode node = new TreeNode();
			EditorParagraph par = new EditorParagraph();
			par.Title = "New EditorParagraph";
			node.Tag = par;
			node.Text = "New EditorParagraph";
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
			// EditorParagraphs
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "EditorParagraphs";
			this.Load += new System.EventHandler(this.EditorParagraphs_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
