using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An item of the state the client posts back: the item's data by name.</summary>
    public class ClientStateLogEntry
    {
        public ClientStateLogEntry(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; private set; }
    }

    /// <summary>
    /// The tree's client state, the hidden field "{ClientID}_ClientState": each node's attributes as
    /// it rendered them, by the node's path. On a postback the nodes come back from view state as
    /// plain nodes with those attributes; each one whose entry CreateItem turns into a node takes that
    /// node's place, so a derived tree gets its own kind of node back. The tree also raises its nodes' PreRender, the
    /// client's handler names and the nodes selected.
    /// </summary>
    public partial class RadTreeView
    {
        private static readonly string[] ClientEvents = { "OnClientLoad", "OnClientNodeChecked", "OnClientNodeClicked", "OnClientDoubleClick",
            "OnClientContextMenuShowing", "OnClientContextMenuItemClicking", "OnClientNodeDragStart", "OnClientNodeDragging",
            "OnClientNodeDropping", "OnClientMouseOver", "OnClientMouseOut" };

        public virtual string OnClientNodeClicked
        {
            get { return GetViewStateValue("OnClientNodeClicked", string.Empty); }
            set { ViewState["OnClientNodeClicked"] = value; }
        }

        public virtual string OnClientDoubleClick
        {
            get { return GetViewStateValue("OnClientDoubleClick", string.Empty); }
            set { ViewState["OnClientDoubleClick"] = value; }
        }

        public virtual string OnClientContextMenuShowing
        {
            get { return GetViewStateValue("OnClientContextMenuShowing", string.Empty); }
            set { ViewState["OnClientContextMenuShowing"] = value; }
        }

        public virtual string OnClientContextMenuItemClicking
        {
            get { return GetViewStateValue("OnClientContextMenuItemClicking", string.Empty); }
            set { ViewState["OnClientContextMenuItemClicking"] = value; }
        }

        public virtual string OnClientNodeDragStart
        {
            get { return GetViewStateValue("OnClientNodeDragStart", string.Empty); }
            set { ViewState["OnClientNodeDragStart"] = value; }
        }

        public virtual string OnClientNodeDragging
        {
            get { return GetViewStateValue("OnClientNodeDragging", string.Empty); }
            set { ViewState["OnClientNodeDragging"] = value; }
        }

        public virtual string OnClientNodeDropping
        {
            get { return GetViewStateValue("OnClientNodeDropping", string.Empty); }
            set { ViewState["OnClientNodeDropping"] = value; }
        }

        public virtual string OnClientMouseOver
        {
            get { return GetViewStateValue("OnClientMouseOver", string.Empty); }
            set { ViewState["OnClientMouseOver"] = value; }
        }

        public virtual string OnClientMouseOut
        {
            get { return GetViewStateValue("OnClientMouseOut", string.Empty); }
            set { ViewState["OnClientMouseOut"] = value; }
        }

        /// <summary>All nodes of the tree, depth first.</summary>
        public IList<RadTreeNode> GetAllNodes()
        {
            return Nodes.SelectMany(n => new[] { n }.Concat(n.GetAllNodes())).ToList();
        }

        public IList<RadTreeNode> SelectedNodes
        {
            get { return GetAllNodes().Where(n => n.Selected).ToList(); }
        }

        public void UncheckAllNodes()
        {
            foreach (RadTreeNode node in GetAllNodes())
                node.Checked = false;
        }

        /// <summary>The node for an entry of the client state; a plain node unless a derived tree makes its own.</summary>
        protected virtual ControlItem CreateItem(ClientStateLogEntry logEntry)
        {
            return new RadTreeNode();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            PreRenderNodes(Nodes);
        }

        /// <summary>Each node's PreRender, then its children's, those it added included.</summary>
        private static void PreRenderNodes(RadTreeNodeCollection list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].RaisePreRender();
                PreRenderNodes(list[i].Nodes);
            }
        }

        private void RenderClientStateField(HtmlTextWriter writer)
        {
            var state = GetAllNodes().Where(n => n.Attributes.Keys.Any())
                .ToDictionary(n => n.Path, n => n.Attributes.Keys.ToDictionary(k => k, k => n.Attributes[k]));
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ClientState");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, ClientID + "_ClientState");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, new JavaScriptSerializer().Serialize(state));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        private void LoadClientState(string clientState)
        {
            var state = string.IsNullOrEmpty(clientState) ? null : new JavaScriptSerializer().DeserializeObject(clientState) as Dictionary<string, object>;
            if (state == null)
                return;
            // Parents first, so that a path still finds its node once the nodes above it are replaced.
            foreach (var entry in state.OrderBy(s => s.Key.Length))
            {
                RadTreeNode node = FindNodeByPath(entry.Key);
                var attributes = entry.Value as Dictionary<string, object>;
                if (node == null || attributes == null)
                    continue;
                foreach (var attribute in attributes)
                    node.Attributes[attribute.Key] = attribute.Value as string;
                var item = CreateItem(new ClientStateLogEntry(new Dictionary<string, object> { { "attributes", attributes } })) as RadTreeNode;
                if (item != null)
                {
                    item.TakeOver(node);
                    node.OwnerCollection[node.Index] = item;
                }
            }
        }
    }
}
