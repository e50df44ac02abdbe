/*
 * Edits a container's items in a dialog. The collection is found by name through TypeDescriptor
 * each time it is needed, and new items are built by reflection from the type of the collection's
 * int indexer. The tree only mirrors the collection, with each node's Tag holding the item object
 * itself. Add and Remove change the collection at once. Selecting a node shows its item in the
 * property grid, where a changed Text is pushed back to the node.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Dialog that edits a container's items: the items in a tree, the selected item's properties
    /// in a grid, and buttons that add an item (of the kind the container's collection holds),
    /// remove one or move it. The tree edits the collection itself; OK keeps the changes.
    /// </summary>
    public class ControlItemContainerEditor : Form
    {
        private readonly System.Web.UI.Control container;
        private readonly ControlItemContainerDesigner designer;

        protected TreeView itemsTree;
        protected PropertyGrid propertyGrid;
        protected Button addButton;
        protected Button removeButton;
        protected Button okButton;

        public ControlItemContainerEditor(System.Web.UI.Control container, ControlItemContainerDesigner designer)
        {
            this.container = container;
            this.designer = designer;
            InitializeComponent();
            Text = designer.ControlItemContainerTitle + " Item Builder";
        }

        protected System.Web.UI.Control Container
        {
            get { return container; }
        }

        protected ControlItemContainerDesigner Designer
        {
            get { return designer; }
        }

        /// <summary>The container's item collection (its Items, Nodes or Tabs property).</summary>
        protected IList Items
        {
            get
            {
                // The property name is the designer's item name with an s added, so a designer
                // whose ItemPropertyName is Tab reads Tabs. A missing property, or a value that is
                // not an IList, gives null.
                PropertyDescriptor property = TypeDescriptor.GetProperties(container)[designer.ItemPropertyName + "s"];
                return property == null ? null : property.GetValue(container) as IList;
            }
        }

        /// <summary>A new item of the kind the collection holds (the type of its indexer), labelled with the item title.</summary>
        protected virtual ControlItem CreateItem()
        {
            IList items = Items;
            if (items == null)
            {
                return null;
            }
            // The item type comes from the public indexer taking an int. A missing indexer, an
            // abstract type or a type not derived from ControlItem yields null, and then Add does
            // nothing.
            PropertyInfo indexer = items.GetType().GetProperty("Item", new Type[] { typeof(int) });
            Type itemType = indexer != null ? indexer.PropertyType : null;
            if (itemType == null || itemType.IsAbstract || !typeof(ControlItem).IsAssignableFrom(itemType))
            {
                return null;
            }
            // Activator needs a public parameterless constructor on the item type and throws
            // without one.
            ControlItem item = (ControlItem)Activator.CreateInstance(itemType);
            // The label counts from the collection's size: with two items already present, the new
            // one gets the title followed by 3. After a removal, a label can repeat.
            item.Text = designer.ControlItemTitle + (items.Count + 1);
            // Derived editors see the new item's text through the same hook as edits made in the
            // grid.
            OnItemTextChanged(item);
            return item;
        }

        /// <summary>Called when an item's text is set in the editor.</summary>
        protected virtual void OnItemTextChanged(ControlItem item)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Filling after base.OnLoad builds the tree from the collection as it stands when the
            // dialog opens. Only top-level items are listed, using the Text of ControlItem entries
            // and ToString for anything else.
            FillTree();
        }

        private void FillTree()
        {
            itemsTree.Nodes.Clear();
            IList items = Items;
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                ControlItem controlItem = item as ControlItem;
                TreeNode node = new TreeNode(controlItem != null ? controlItem.Text : item.ToString());
                node.Tag = item;
                itemsTree.Nodes.Add(node);
            }
        }

        private void AddClick(object sender, EventArgs e)
        {
            ControlItem item = CreateItem();
            if (item == null)
            {
                return;
            }
            // The item goes into the collection before its node is made. Selecting the node fires
            // TreeAfterSelect, which shows the new item in the grid.
            Items.Add(item);
            TreeNode node = new TreeNode(item.Text);
            node.Tag = item;
            itemsTree.Nodes.Add(node);
            itemsTree.SelectedNode = node;
        }

        private void RemoveClick(object sender, EventArgs e)
        {
            TreeNode node = itemsTree.SelectedNode;
            if (node == null)
            {
                return;
            }
            // Removal is by the Tag's object, so it takes the exact item the node was made for.
            Items.Remove(node.Tag);
            node.Remove();
            // The grid is set from whatever node the tree selects after the removal, or cleared
            // when none is left.
            propertyGrid.SelectedObject = itemsTree.SelectedNode != null ? itemsTree.SelectedNode.Tag : null;
        }

        private void TreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            propertyGrid.SelectedObject = e.Node != null ? e.Node.Tag : null;
        }

        private void PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            TreeNode node = itemsTree.SelectedNode;
            ControlItem item = node != null ? node.Tag as ControlItem : null;
            // Only a change to the Text property runs the hook and relabels the node. The grid is
            // then refreshed so that any values the hook changed show up.
            if (item != null && e.ChangedItem.PropertyDescriptor != null && e.ChangedItem.PropertyDescriptor.Name == "Text")
            {
                OnItemTextChanged(item);
                node.Text = item.Text;
                propertyGrid.Refresh();
            }
        }

        private void InitializeComponent()
        {
            itemsTree = new TreeView();
            propertyGrid = new PropertyGrid();
            addButton = new Button();
            removeButton = new Button();
            okButton = new Button();
            SuspendLayout();
            addButton.Text = "Add";
            addButton.Location = new Point(12, 12);
            addButton.Size = new Size(75, 23);
            addButton.Click += AddClick;
            removeButton.Text = "Remove";
            removeButton.Location = new Point(93, 12);
            removeButton.Size = new Size(75, 23);
            removeButton.Click += RemoveClick;
            itemsTree.Location = new Point(12, 41);
            itemsTree.Size = new Size(250, 330);
            itemsTree.HideSelection = false;
            itemsTree.AfterSelect += TreeAfterSelect;
            propertyGrid.Location = new Point(270, 12);
            propertyGrid.Size = new Size(310, 359);
            propertyGrid.PropertyValueChanged += PropertyValueChanged;
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(505, 380);
            okButton.Size = new Size(75, 23);
            Controls.Add(addButton);
            Controls.Add(removeButton);
            Controls.Add(itemsTree);
            Controls.Add(propertyGrid);
            Controls.Add(okButton);
            AcceptButton = okButton;
            ClientSize = new Size(592, 415);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
