/*
 * Edits a RadEditor's Colors collection on a wizard page, showing each EditorColor as a tree node
 * whose Tag holds the object and whose text is its Title. The Load handler takes the component as
 * the editor and fills the tree. Label edits and property-grid edits keep Title and node text in
 * step, and Save clears the collection and re-adds the colors in tree order.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class EditorColors : WizardCollectionEditor, IWizardPage
    {
        private RadEditor editor;
        private System.ComponentModel.IContainer components = null;

        public EditorColors()
        {
            InitializeComponent();
        }

        public void Save()
        {
            editor.Colors.Clear();
            foreach (TreeNode node in treeViewItems.Nodes)
            {
                EditorColor Color = (EditorColor)node.Tag;
                editor.Colors.Add(Color);
            }
        }


        public void Initialize()
        {
            editor = (RadEditor)Component;
        }

        private void EditorColors_Load(object sender, EventArgs e)
        {
            editor = (RadEditor)Component;
            FillTreeNodes();
        }

        private void FillTreeNodes()
        {
            treeViewItems.Nodes.Clear();
            if (editor != null)
            {
                foreach (EditorColor Color in editor.Colors)
                {
                    // An empty or null Title is shown as "EditorColor" in the tree, while the
                    // object's own Title stays unchanged.
                    TreeNode tn = new TreeNode(String.IsNullOrEmpty(Color.Title) ? "EditorColor" : Color.Title);
                    tn.Tag = Color;
                    treeViewItems.Nodes.Add(tn);
                }
            }

        }

        private void treeViewItems_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {

            // A non-empty label is written to Title, and the grid is pointed at the edited object;
            // a null or empty label cancels the edit.
            if (e.Label != string.Empty && e.Label != null)
            {
                ((EditorColor)e.Node.Tag).Title = e.Label;
                e.Node.Text = e.Label;
                propertyGrid.SelectedObject = (EditorColor)e.Node.Tag;
                propertyGrid.Update();
            }
            else
            {
                e.CancelEdit = true;
            }
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
            // Only a change to the Title row renames the selected node.
            if (e.ChangedItem.Label == "Title")
            {
                this.treeViewItems.SelectedNode.Text = (string)e.ChangedItem.Value;
            }
        }

        protected override TreeNode CreateNewTreeNode()
        {
            TreeNode tn = new TreeNode();
            EditorColor t = new EditorColor();
            // Title and node text start equal, so the tree shows the same name the object holds.
            t.Title = "New EditorColor";
            tn.Tag = t;
            tn.Text = "New EditorColor";

            return tn;
        }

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
            // EditorColors
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "EditorColors";
            this.Load += new System.EventHandler(this.EditorColors_Load);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
