using System;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadTreeNode
    {
        /// <summary>How the node's children are loaded.</summary>
        public TreeNodeExpandMode ExpandMode { get; set; }

        public bool Selected { get; set; }

        /// <summary>The ID of the tree's context menu the node shows.</summary>
        public string ContextMenuID { get; set; }

        /// <summary>Whether the node shows the tree's context menu.</summary>
        public bool EnableContextMenu { get; set; }

        /// <summary>The record the node was made from; not kept across postbacks.</summary>
        public object DataItem { get; set; }

        internal RadTreeNodeCollection OwnerCollection { get; set; }

        /// <summary>The node's position among its siblings; -1 when it is in no collection.</summary>
        public int Index
        {
            get { return OwnerCollection == null ? -1 : OwnerCollection.IndexOf(this); }
        }

        /// <summary>Takes the node out of the collection that holds it.</summary>
        public void Remove()
        {
            if (OwnerCollection != null)
            {
                OwnerCollection.Remove(this);
            }
        }
    }

    public partial class RadTreeNodeCollection
    {
        /// <summary>The first node of this collection or below it whose value is the given one, or null.</summary>
        public RadTreeNode FindNodeByValue(string value)
        {
            foreach (RadTreeNode node in this)
            {
                if (node.Value == value)
                {
                    return node;
                }
                RadTreeNode found = node.Nodes.FindNodeByValue(value);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        protected override void RemoveItem(int index)
        {
            this[index].OwnerCollection = null;
            base.RemoveItem(index);
        }
    }
}
