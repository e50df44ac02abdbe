/*
 * Renders a tree of nodes as nested lists, keeps the nodes in view state and, when check boxes are
 * on, reads each node's checked state back from the postback. RadTreeView writes each list through
 * RenderNodes and each item through RenderNode, which is reached via a node's own RenderContents.
 * A node's children are written only while it is expanded. RadTreeNode saves itself and its
 * children to nested object arrays and rebuilds itself from them. RadTreeNodeCollection sets each
 * added node's parent and owner and tells the tree that a node was created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The tree's nodes, written as nested lists; with CheckBoxes each checkable node gets a check
    /// box whose state comes back with the postback. The nodes are kept in view state.
    /// </summary>
    public partial class RadTreeView : IPostBackDataHandler, IRadTreeNodeContainer
    {
        private RadTreeNodeCollection nodes;

        public RadTreeNodeCollection Nodes
        {
            // Created on first use as the top-level collection, with no owner node and this tree
            // as its tree, so top nodes have a null ParentNode.
            get { return nodes ?? (nodes = new RadTreeNodeCollection(null, this)); }
        }

        public virtual bool CheckBoxes
        {
            get { return GetViewStateValue("CheckBoxes", false); }
            set { ViewState["CheckBoxes"] = value; }
        }

        /// <summary>Name of the client function called when a node's check box changes.</summary>
        public virtual string OnClientNodeChecked
        {
            get { return GetViewStateValue("OnClientNodeChecked", string.Empty); }
            set { ViewState["OnClientNodeChecked"] = value; }
        }

        /// <summary>Name of the client function called when the tree has loaded.</summary>
        public virtual string OnClientLoad
        {
            get { return GetViewStateValue("OnClientLoad", string.Empty); }
            set { ViewState["OnClientLoad"] = value; }
        }

        /// <summary>The value of the first selected node, depth first; empty when none is selected.</summary>
        public string SelectedValue
        {
            get
            {
                // Each top node is tested, then all its descendants, before the next top node.
                // With top nodes A and B, a selected grandchild of A wins over a selected B.
                foreach (RadTreeNode node in Nodes)
                {
                    if (node.Selected)
                        return node.Value;
                    RadTreeNode selected = node.GetAllNodes().FirstOrDefault(n => n.Selected);
                    if (selected != null)
                        return selected.Value;
                }
                return string.Empty;
            }
        }

        public void ExpandAllNodes()
        {
            foreach (RadTreeNode node in Nodes)
            {
                // Sets Expanded on every node at every depth; nothing is collapsed.
                node.Expanded = true;
                foreach (RadTreeNode descendant in node.GetAllNodes())
                    descendant.Expanded = true;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Registered so LoadPostData runs on every postback, even when no box is ticked and
            // the browser posts nothing under this name. Otherwise unticked boxes would never be
            // cleared.
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override object SaveViewState()
        {
            // Saves the base state and the nodes' nested arrays as a pair, the shape LoadViewState
            // reads back.
            return new object[] { base.SaveViewState(), Nodes.Select(n => n.Save()).ToArray() };
        }

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            // Existing nodes are dropped so the saved ones replace them instead of adding to them;
            // each added node passes through InsertItem, which sets its parent.
            Nodes.Clear();
            foreach (object[] node in (object[])state[1])
                Nodes.Add(RadTreeNode.Load(node));
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // For example, a RuntimeSkin of "Default" gives the classes "RadTreeView
            // RadTreeView_Default".
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "RadTreeView RadTreeView_" + RuntimeSkin);
            foreach (string name in ClientEvents)
            {
                // Each name in ClientEvents is also a view-state key. Only handlers set to a
                // non-empty value become data- attributes, named in lower case.
                string handler = GetViewStateValue(name, string.Empty);
                if (!string.IsNullOrEmpty(handler))
                    writer.AddAttribute("data-" + name.ToLowerInvariant(), handler);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, Nodes);
            RenderClientStateField(writer);
        }

        /// <summary>The nodes of a list, each written by its own RenderContents.</summary>
        internal void RenderNodes(HtmlTextWriter writer, RadTreeNodeCollection list)
        {
            // An empty list writes no ul element at all.
            if (list.Count == 0)
                return;

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rtUL");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadTreeNode node in list)
                node.RenderContents(writer);
            writer.RenderEndTag();
        }

        /// <summary>A node's item: its check box, image and text, and its child nodes when it is expanded.</summary>
        internal void RenderNode(HtmlTextWriter writer, RadTreeNode node)
        {
            string path = node.Path;
            // ContentCssClass is added to the base class rather than replacing it.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(node.ContentCssClass) ? "rtLI" : "rtLI " + node.ContentCssClass);
            foreach (string key in node.Attributes.Keys)
                writer.AddAttribute("data-" + key, node.Attributes[key]);
            if (!string.IsNullOrEmpty(node.Value))
                writer.AddAttribute("data-value", node.Value);
            // Only the non-default case is written: a missing attribute means dragging is allowed.
            if (!node.AllowDrag)
                writer.AddAttribute("data-allowdrag", "false");
            writer.RenderBeginTag(HtmlTextWriterTag.Li);
            if (CheckBoxes && node.Checkable)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                // Every check box shares the tree's UniqueID as its name and carries the node's
                // path as its value, so the ticked boxes post back as a list of paths under one
                // key.
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, path);
                if (node.Checked)
                    writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            if (!string.IsNullOrEmpty(node.ImageUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(node.ImageUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rtIn");
            if (!string.IsNullOrEmpty(node.ToolTip))
                writer.AddAttribute(HtmlTextWriterAttribute.Title, node.ToolTip);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            // The text is encoded only when EnableNodeTextHtmlEncoding is set; otherwise it is
            // written as markup.
            writer.Write(EnableNodeTextHtmlEncoding ? System.Web.HttpUtility.HtmlEncode(node.Text) : node.Text);
            writer.RenderEndTag();
            // Children of a collapsed node are not written at all.
            if (node.Expanded)
                RenderNodes(writer, node.Nodes);
            writer.RenderEndTag();
        }

        /// <summary>
        /// The nodes of the client state take their own kind first; then every checkable node is
        /// checked exactly when its check box was posted checked.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // The client state is applied first, so the posted check states are applied after it.
            LoadClientState(postCollection[ClientID + "_ClientState"]);
            // Without check boxes, or when the control is disabled, the posted values are ignored
            // and no change is reported.
            if (!CheckBoxes || !IsEnabled)
                return false;

            // When no box is ticked nothing is posted and GetValues gives null; the resulting
            // empty set unchecks every checkable node.
            var posted = new HashSet<string>(postCollection.GetValues(postDataKey) ?? new string[0]);
            bool changed = false;
            SetChecked(Nodes, string.Empty, posted, ref changed);
            return changed;
        }

        private static void SetChecked(RadTreeNodeCollection list, string prefix, HashSet<string> posted, ref bool changed)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Paths are built here as sibling indexes joined by underscores, so the second
                // child of the first top node is "0_1". They must match the node.Path values
                // RenderNode wrote into the check boxes, or those nodes read as unchecked.
                string path = prefix + i.ToString(CultureInfo.InvariantCulture);
                RadTreeNode node = list[i];
                if (node.Checkable)
                {
                    bool isChecked = posted.Contains(path);
                    // changed becomes true as soon as any checkable node's state differs from what
                    // was posted.
                    changed |= isChecked != node.Checked;
                    node.Checked = isChecked;
                }
                // Recursion goes into every node's children, checkable or not. It also reaches
                // collapsed nodes, whose boxes were not rendered and so read as unchecked.
                SetChecked(node.Nodes, path + "_", posted, ref changed);
            }
        }

        /// <summary>
        /// Nothing is raised when the checked states change.
        /// </summary>
        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }
    }

    /// <summary>A node of a tree: its text (written as it is), value, image and child nodes.</summary>
    public partial class RadTreeNode : ControlItem, IRadTreeNodeContainer
    {
        private readonly RadTreeNodeCollection nodes;
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public RadTreeNode()
        {
            nodes = new RadTreeNodeCollection(this, null);
            // Nodes start checkable, draggable and droppable.
            Checkable = true;
            AllowDrag = true;
            AllowDrop = true;
        }

        public RadTreeNode(string text, string value)
            : this()
        {
            Text = text;
            Value = value;
        }

        public string ImageUrl { get; set; }

        public bool Checkable { get; set; }

        public bool Checked { get; set; }

        public bool Expanded { get; set; }

        /// <summary>Whether the client lets the node be dragged; true unless set otherwise.</summary>
        public bool AllowDrag { get; set; }

        public RadTreeNode ParentNode { get; internal set; }

        public RadTreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>Custom attributes of the node, written with it; a missing one reads null.</summary>
        public NodeAttributes Attributes
        {
            // Each read returns a new wrapper over the same dictionary, so writes through it
            // change this node. Names compare ignoring case.
            get { return new NodeAttributes(attributes); }
        }

        /// <summary>All nodes below this one, depth first.</summary>
        public IList<RadTreeNode> GetAllNodes()
        {
            // Pre-order: a node comes before its children, and a child's whole subtree comes
            // before its next sibling. For A with children B (which has child C) and D, the result
            // is B, C, D; the node itself is not included.
            var all = new List<RadTreeNode>();
            foreach (RadTreeNode node in nodes)
            {
                all.Add(node);
                all.AddRange(node.GetAllNodes());
            }
            return all;
        }

        internal object[] Save()
        {
            // This index order is the contract with Load: 0 text, 1 value, 2 image, 3 to 5 flags,
            // 6 and 7 the attribute names and values in matching order, 8 the children, and 9 to
            // 16 the remaining settings, 17 items in all.
            return new object[] { Text, Value, ImageUrl, Checkable, Checked, Expanded, attributes.Keys.ToArray(), attributes.Values.ToArray(), nodes.Select(n => n.Save()).ToArray(), ExpandMode, Selected, EnableContextMenu, ContextMenuID, AllowDrag, AllowDrop, ToolTip, ContentCssClass };
        }

        internal static RadTreeNode Load(object[] state)
        {
            var node = new RadTreeNode((string)state[0], (string)state[1])
            {
                ImageUrl = (string)state[2],
                Checkable = (bool)state[3],
                Checked = (bool)state[4],
                Expanded = (bool)state[5]
            };
            var keys = (string[])state[6];
            var values = (string[])state[7];
            for (int i = 0; i < keys.Length; i++)
                node.attributes[keys[i]] = values[i];
            node.LoadChildViewState(state[8]);
            // Settings from index 9 onward are read only when the array is long enough. An array
            // of 12 items leaves ContextMenuID null and AllowDrag true. Arrays from Save always
            // have 17 items, so both blocks run for them.
            if (state.Length > 11)
            {
                node.ExpandMode = (TreeNodeExpandMode)state[9];
                node.Selected = (bool)state[10];
                node.EnableContextMenu = (bool)state[11];
                node.ContextMenuID = state.Length > 12 ? (string)state[12] : null;
                node.AllowDrag = state.Length > 13 ? (bool)state[13] : true;
            }
            // Indexes 14 to 16 are read only when all three are present.
            if (state.Length > 16)
            {
                node.AllowDrop = (bool)state[14];
                node.ToolTip = (string)state[15];
                node.ContentCssClass = (string)state[16];
            }
            return node;
        }

        /// <summary>Restores the child nodes from their saved states.</summary>
        protected virtual void LoadChildViewState(object viewState)
        {
            // Each child array is rebuilt by Load and added through the collection, which sets the
            // child's parent.
            foreach (object[] child in (object[])viewState)
                Nodes.Add(Load(child));
        }

        /// <summary>Takes this node's state and children over from another (a node rebuilt in its place).</summary>
        internal void TakeOver(RadTreeNode node)
        {
            Text = node.Text;
            Value = node.Value;
            ImageUrl = node.ImageUrl;
            Checkable = node.Checkable;
            Checked = node.Checked;
            Expanded = node.Expanded;
            ExpandMode = node.ExpandMode;
            Selected = node.Selected;
            EnableContextMenu = node.EnableContextMenu;
            ContextMenuID = node.ContextMenuID;
            AllowDrag = node.AllowDrag;
            AllowDrop = node.AllowDrop;
            ContentCssClass = node.ContentCssClass;
            ToolTip = node.ToolTip;
            // Attributes are merged: keys the other node lacks keep their current values here.
            foreach (var pair in node.attributes)
                attributes[pair.Key] = pair.Value;
            // Each child is removed from the other node before being added here, so it is never in
            // both collections. The loop ends when the other node has no children left, and their
            // order is kept.
            while (node.Nodes.Count > 0)
            {
                RadTreeNode child = node.Nodes[0];
                node.Nodes.RemoveAt(0);
                Nodes.Add(child);
            }
        }

        public sealed class NodeAttributes
        {
            private readonly Dictionary<string, string> values;

            internal NodeAttributes(Dictionary<string, string> values)
            {
                this.values = values;
            }

            public string this[string key]
            {
                get
                {
                    string value;
                    // A missing key reads as null instead of throwing.
                    return values.TryGetValue(key, out value) ? value : null;
                }
                set { values[key] = value; }
            }

            public IEnumerable<string> Keys
            {
                get { return values.Keys; }
            }
        }
    }

    /// <summary>The child nodes of a node (or the top nodes of a tree); adding a node sets its parent.</summary>
    public partial class RadTreeNodeCollection : Collection<RadTreeNode>
    {
        private readonly RadTreeNode owner;
        private readonly RadTreeView treeView;

        internal RadTreeNodeCollection(RadTreeNode owner, RadTreeView treeView)
        {
            this.owner = owner;
            this.treeView = treeView;
        }

        /// <summary>The tree the collection is in; null while its node is in none.</summary>
        internal RadTreeView TreeView
        {
            // A nested collection takes its owner node's tree, so it has a tree only while that
            // node is in one.
            get { return owner != null ? owner.TreeView : treeView; }
        }

        protected override void InsertItem(int index, RadTreeNode item)
        {
            // Parent and owner collection are set before the node is stored, so NodeCreated
            // handlers see them already set. The event fires only when the collection belongs to a
            // tree.
            item.ParentNode = owner;
            item.OwnerCollection = this;
            base.InsertItem(index, item);
            if (TreeView != null)
                TreeView.RaiseNodeCreated(item);
        }

        protected override void SetItem(int index, RadTreeNode item)
        {
            // The replaced node loses its owner collection; its ParentNode is left as it was.
            this[index].OwnerCollection = null;
            item.ParentNode = owner;
            item.OwnerCollection = this;
            base.SetItem(index, item);
            if (TreeView != null)
                TreeView.RaiseNodeCreated(item);
        }
    }
}
