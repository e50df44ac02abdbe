/*
 * Lays out a tree, a property grid and four buttons for collection-editing pages. It manages only
 * the tree: adding, removing and reordering nodes never touches any collection. The tree's
 * selection drives the grid through AfterSelect, and derived pages supply new nodes by overriding
 * CreateNewTreeNode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Wizard page that edits a collection as a list: a tree of the items (each node's Tag holds the
    /// item), a property grid for the selected one, and buttons to add (through
    /// <see cref="CreateNewTreeNode"/>), remove and move items up or down. The derived page fills the
    /// tree from the control and writes it back in its Save.
    /// </summary>
    public class WizardCollectionEditor : WizardPage
    {
        protected PropertyGrid propertyGrid;
        protected TreeView treeViewItems;
        protected Button addButton;
        protected Button removeButton;
        protected Button moveUpButton;
        protected Button moveDownButton;

        public WizardCollectionEditor()
        {
            propertyGrid = new PropertyGrid();
            treeViewItems = new TreeView();
            addButton = new Button();
            removeButton = new Button();
            moveUpButton = new Button();
            moveDownButton = new Button();

            SuspendLayout();
            treeViewItems.Location = new Point(0, 30);
            treeViewItems.Size = new Size(200, 290);
            treeViewItems.HideSelection = false;
            treeViewItems.LabelEdit = true;
            treeViewItems.AfterSelect += TreeViewItemsAfterSelect;
            propertyGrid.Location = new Point(210, 0);
            propertyGrid.Size = new Size(300, 320);
            propertyGrid.ToolbarVisible = false;
            addButton.Text = "Add";
            addButton.Location = new Point(0, 0);
            addButton.Size = new Size(48, 24);
            addButton.Click += AddButtonClick;
            removeButton.Text = "Remove";
            removeButton.Location = new Point(50, 0);
            removeButton.Size = new Size(48, 24);
            removeButton.Click += RemoveButtonClick;
            moveUpButton.Text = "Up";
            moveUpButton.Location = new Point(100, 0);
            moveUpButton.Size = new Size(48, 24);
            moveUpButton.Click += MoveUpButtonClick;
            moveDownButton.Text = "Down";
            moveDownButton.Location = new Point(150, 0);
            moveDownButton.Size = new Size(48, 24);
            moveDownButton.Click += MoveDownButtonClick;
            Controls.Add(treeViewItems);
            Controls.Add(propertyGrid);
            Controls.Add(addButton);
            Controls.Add(removeButton);
            Controls.Add(moveUpButton);
            Controls.Add(moveDownButton);
            Size = new Size(521, 328);
            ResumeLayout(false);
        }

        /// <summary>The node of a new item: its Tag holds the new item, its Text the item's label.</summary>
        protected virtual TreeNode CreateNewTreeNode()
        {
            // The base node has no Tag, so adding with it selects a node whose grid is empty.
            return new TreeNode();
        }

        private void TreeViewItemsAfterSelect(object sender, TreeViewEventArgs e)
        {
            propertyGrid.SelectedObject = e.Node != null ? e.Node.Tag : null;
        }

        private void AddButtonClick(object sender, EventArgs e)
        {
            TreeNode node = CreateNewTreeNode();
            treeViewItems.Nodes.Add(node);
            // Selecting the new node raises AfterSelect, which puts its Tag in the property grid.
            treeViewItems.SelectedNode = node;
        }

        private void RemoveButtonClick(object sender, EventArgs e)
        {
            TreeNode node = treeViewItems.SelectedNode;
            if (node != null)
            {
                node.Remove();
                // Once the node is gone, the grid follows whatever node the tree now selects, or
                // is cleared.
                propertyGrid.SelectedObject = treeViewItems.SelectedNode != null ? treeViewItems.SelectedNode.Tag : null;
            }
        }

        private void MoveUpButtonClick(object sender, EventArgs e)
        {
            Move(-1);
        }

        private void MoveDownButtonClick(object sender, EventArgs e)
        {
            Move(1);
        }

        private void Move(int offset)
        {
            TreeNode node = treeViewItems.SelectedNode;
            if (node == null)
            {
                return;
            }
            // A node moves only among its siblings, either under its parent or at the top level.
            TreeNodeCollection nodes = node.Parent != null ? node.Parent.Nodes : treeViewItems.Nodes;
            int index = node.Index + offset;
            // Moving past either end does nothing. With three nodes, moving the last one down
            // gives index 3, which is out of range.
            if (index < 0 || index >= nodes.Count)
            {
                return;
            }
            // The node is taken out before it is inserted, so the index counts only the other
            // nodes. Moving the second of three up removes it and inserts it at 0.
            node.Remove();
            nodes.Insert(index, node);
            // The moved node is selected again, so it stays the current node and the grid keeps
            // showing its item.
            treeViewItems.SelectedNode = node;
        }
    }
}
