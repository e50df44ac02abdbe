/*
 * Decodes the tree's postback arguments and raises the node click, expand, drop and context-menu
 * item events, with the argument types and delegates those events carry. RaisePostBackEvent splits
 * the argument on ':' and resolves the first path through FindNodeByPath, which walks Nodes one
 * index at a time. If the node doesn't resolve, or the verb is unknown, nothing is raised.
 * RaiseNodeCreated raises NodeCreated for a node and then for every node below it. Context menus
 * and the HTML-encoding flag are per-control state: the menus are a lazily created list, and the
 * flag is kept in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a node's children are loaded: on the client, or by a postback or callback that raises NodeExpand.</summary>
    public enum TreeNodeExpandMode
    {
        ClientSide = 0,
        ServerSide = 1,
        ServerSideCallBack = 2,
        WebService = 3
    }

    /// <summary>A node clicked or expanded.</summary>
    public class RadTreeNodeEventArgs : EventArgs
    {
        public RadTreeNodeEventArgs(RadTreeNode node)
        {
            Node = node;
        }

        public RadTreeNode Node { get; private set; }
    }

    public delegate void RadTreeViewEventHandler(object sender, RadTreeNodeEventArgs e);

    /// <summary>Where a dragged node was dropped: on the destination node, or just above or below it.</summary>
    public enum RadTreeViewDropPosition
    {
        Over = 0,
        Above = 1,
        Below = 2
    }

    /// <summary>A node dragged onto another.</summary>
    public class RadTreeNodeDragDropEventArgs : EventArgs
    {
        /// <summary>
        /// The default of Over is the same fallback RaisePostBackEvent uses when no position is
        /// posted or the posted one doesn't parse.
        /// </summary>
        public RadTreeNodeDragDropEventArgs(RadTreeNode sourceDragNode, RadTreeNode destDragNode, RadTreeViewDropPosition dropPosition = RadTreeViewDropPosition.Over)
        {
            SourceDragNode = sourceDragNode;
            DestDragNode = destDragNode;
            DropPosition = dropPosition;
        }

        public RadTreeNode SourceDragNode { get; private set; }

        public RadTreeNode DestDragNode { get; private set; }

        public RadTreeViewDropPosition DropPosition { get; private set; }
    }

    public delegate void RadTreeViewDragDropEventHandler(object sender, RadTreeNodeDragDropEventArgs e);

    /// <summary>An item of a node's context menu clicked.</summary>
    public class RadTreeViewContextMenuEventArgs : EventArgs
    {
        public RadTreeViewContextMenuEventArgs(RadTreeNode node, RadMenuItem menuItem)
        {
            Node = node;
            MenuItem = menuItem;
        }

        public RadTreeNode Node { get; private set; }

        public RadMenuItem MenuItem { get; private set; }
    }

    public delegate void RadTreeViewContextMenuEventHandler(object sender, RadTreeViewContextMenuEventArgs e);

    /// <summary>A context menu of the tree's nodes.</summary>
    public class RadTreeViewContextMenu : RadContextMenu
    {
    }

    /// <summary>
    /// The tree's server events. The client posts back "Click:path", "Expand:path", "Drop:path:path"
    /// (with ":Above" or ":Below" when not dropped over the node) or "Menu:path:menu id:item index",
    /// a path being the node's indexes from the root joined by "_".
    /// </summary>
    public partial class RadTreeView : IPostBackEventHandler
    {
        private List<RadTreeViewContextMenu> contextMenus;

        public event RadTreeViewEventHandler NodeClick;

        public event RadTreeViewEventHandler NodeExpand;

        /// <summary>Raised for each node that joins the tree, with the nodes below it.</summary>
        public event RadTreeViewEventHandler NodeCreated;

        public event RadTreeViewDragDropEventHandler NodeDrop;

        public event RadTreeViewContextMenuEventHandler ContextMenuItemClick;

        public List<RadTreeViewContextMenu> ContextMenus
        {
            // The list is created on first read, so the getter never returns null, and the Menu
            // case can call Find on it without a check.
            get { return contextMenus ?? (contextMenus = new List<RadTreeViewContextMenu>()); }
        }

        /// <summary>Node texts are HTML-encoded when rendered.</summary>
        public virtual bool EnableNodeTextHtmlEncoding
        {
            // When the value has never been set, it reads as false.
            get { return GetViewStateValue("EnableNodeTextHtmlEncoding", false); }
            set { ViewState["EnableNodeTextHtmlEncoding"] = value; }
        }

        protected virtual void OnNodeCreated(RadTreeNodeEventArgs e)
        {
            if (NodeCreated != null)
            {
                NodeCreated(this, e);
            }
        }

        internal void RaiseNodeCreated(RadTreeNode node)
        {
            // The node itself is raised before the nodes GetAllNodes returns for it, so a parent's
            // handler call comes before its descendants'.
            OnNodeCreated(new RadTreeNodeEventArgs(node));
            foreach (RadTreeNode child in node.GetAllNodes())
            {
                OnNodeCreated(new RadTreeNodeEventArgs(child));
            }
        }

        /// <summary>The node at a path of indexes ("0_2_1"), or null.</summary>
        public RadTreeNode FindNodeByPath(string path)
        {
            RadTreeNode node = null;
            RadTreeNodeCollection list = Nodes;
            // A null or empty path gives no parts, so the result is null. Empty entries are
            // dropped, so "0__2" walks the same as "0_2": Nodes[0], then that node's Nodes[2].
            foreach (string part in (path ?? string.Empty).Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index;
                // A part that isn't an integer, or an index outside the current level, gives null
                // rather than an exception, so a stale or tampered path is ignored.
                if (!int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index < 0 || index >= list.Count)
                {
                    return null;
                }
                node = list[index];
                list = node.Nodes;
            }
            return node;
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // For example, "Drop:0_1:2:Below" splits into Drop, 0_1, 2 and Below. Every verb needs
            // parts[1] to resolve to a node; if it doesn't, the method returns before any event is
            // raised.
            string[] parts = (eventArgument ?? string.Empty).Split(':');
            RadTreeNode node = parts.Length > 1 ? FindNodeByPath(parts[1]) : null;
            if (node == null)
            {
                return;
            }
            switch (parts[0])
            {
                case "Click":
                    // The node is selected before the handlers run, so NodeClick handlers already
                    // see it as the selected node.
                    node.Selected = true;
                    if (NodeClick != null)
                    {
                        NodeClick(this, new RadTreeNodeEventArgs(node));
                    }
                    break;
                case "Expand":
                    if (NodeExpand != null)
                    {
                        NodeExpand(this, new RadTreeNodeEventArgs(node));
                    }
                    // Handlers run while the node is still unexpanded, and it is marked expanded
                    // only once they return.
                    node.Expanded = true;
                    break;
                case "Drop":
                    RadTreeNode destination = parts.Length > 2 ? FindNodeByPath(parts[2]) : null;
                    RadTreeViewDropPosition position;
                    // "Above" and "Below" parse to their positions. Three parts, or a fourth part
                    // that doesn't parse, fall back to Over.
                    if (parts.Length < 4 || !Enum.TryParse(parts[3], out position))
                    {
                        position = RadTreeViewDropPosition.Over;
                    }
                    // If the destination path doesn't resolve, no drop is raised, even when the
                    // dragged node resolved.
                    if (destination != null && NodeDrop != null)
                    {
                        NodeDrop(this, new RadTreeNodeDragDropEventArgs(node, destination, position));
                    }
                    break;
                case "Menu":
                    int itemIndex;
                    // The length check guards both parts[2] and parts[3]. The first menu whose ID
                    // equals parts[2] is used; for example, "Menu:0:ctx:1" picks item 1 of the
                    // menu "ctx".
                    RadTreeViewContextMenu menu = parts.Length > 3 ? ContextMenus.Find(m => m.ID == parts[2]) : null;
                    // The item index must parse as an invariant-culture integer within menu.Items;
                    // otherwise no event is raised.
                    if (menu != null && int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out itemIndex)
                        && itemIndex >= 0 && itemIndex < menu.Items.Count && ContextMenuItemClick != null)
                    {
                        ContextMenuItemClick(this, new RadTreeViewContextMenuEventArgs(node, menu.Items[itemIndex]));
                    }
                    break;
            }
        }
    }
}
