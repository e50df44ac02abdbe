using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadTreeNode : ICloneable
    {
        /// <summary>How the node's children are loaded.</summary>
        public TreeNodeExpandMode ExpandMode { get; set; }

        public bool Selected { get; set; }

        /// <summary>The ID of the tree's context menu the node shows.</summary>
        public string ContextMenuID { get; set; }

        /// <summary>Whether the node shows the tree's context menu.</summary>
        public bool EnableContextMenu { get; set; }

        /// <summary>Whether the client lets other nodes be dropped on this one; true unless set otherwise.</summary>
        public bool AllowDrop { get; set; }

        /// <summary>A class added to the node's item.</summary>
        public string ContentCssClass { get; set; }

        /// <summary>The text shown when the pointer rests on the node.</summary>
        public virtual string ToolTip { get; set; }

        private Style style;

        /// <summary>The font of the node's text.</summary>
        public FontInfo Font
        {
            get { return (style ?? (style = new Style())).Font; }
        }

        internal RadTreeNodeCollection OwnerCollection { get; set; }

        /// <summary>The tree the node is in; null while it is in none.</summary>
        public RadTreeView TreeView
        {
            get { return OwnerCollection == null ? null : OwnerCollection.TreeView; }
        }

        /// <summary>The parent node, or the tree for a top node.</summary>
        public IRadTreeNodeContainer Owner
        {
            get { return ParentNode ?? (IRadTreeNodeContainer)TreeView; }
        }

        /// <summary>The node's indexes from the tree's top joined by "_", as the client posts them back.</summary>
        internal string Path
        {
            get { return (ParentNode == null ? string.Empty : ParentNode.Path + "_") + Index.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        /// <summary>Whether the node given is this one or below it (the tree drops a node on neither).</summary>
        public bool IsAncestorOf(RadTreeNode node)
        {
            for (RadTreeNode parent = node; parent != null; parent = parent.ParentNode)
            {
                if (parent == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Writes the node's item; a derived node sets its attributes first.</summary>
        protected internal virtual void RenderContents(HtmlTextWriter writer)
        {
            TreeView.RenderNode(writer, this);
        }

        /// <summary>A plain node with this one's state and copies of its children.</summary>
        object ICloneable.Clone()
        {
            return Load(Save());
        }

        internal void RaisePreRender()
        {
            OnPreRender(EventArgs.Empty);
        }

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

    /// <summary>What holds nodes: a tree or a node.</summary>
    public interface IRadTreeNodeContainer
    {
        RadTreeNodeCollection Nodes { get; }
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
