/*
 * Shows a group hierarchy from IObsService as a TreeView, starting from the group whose id is
 * ParentGroupId and loading children only when a node is expanded. Nodes are ObsTreeNode instances
 * whose Value is the group id. OnTreeNodePopulate parses that id, reads the group and adds one
 * child node per member group, sorted by display name. Each node also renders a hidden input with
 * its id, plain name and optionally its group path for client scripts. A non-empty MenuItems adds
 * a context menu list and a jQuery startup script at pre-render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.Design;
using System.Web.Script.Serialization;
using System.IO;
using System.Web.Caching;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.GlobalTypes.Provider;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.GlobalDefinitions;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class ObsTree : TreeView
    {
        private IObsService obsService = null;
        /// <summary>
        /// Found on first use from the hosting page, tried first as IServiceProviderEx and then as
        /// SequencePage. If neither matches it stays null, and the lookup is retried on the next
        /// access.
        /// </summary>
        private IObsService ObsService
        {
            get
            {
                if (obsService == null)
                {
                    if (this.Page is IServiceProviderEx)
                    {
                        obsService = ((IServiceProviderEx)this.Page).GetService<IObsService>();
                    }
                    else if (this.Page is SequencePage)
                    {
                        obsService = ((SequencePage)this.Page).GetService<IObsService>();
                    }
                }
                return obsService;
            }
        }

        /// <summary>
        /// Group id the root node is loaded from. The root is only built while the tree has no
        /// nodes, so a later change doesn't rebuild an existing tree.
        /// </summary>
        private int parentGroupId = 8;
        /// <summary>
        /// Gets or sets the  <see cref="Group"/> id
        /// </summary>
        public int ParentGroupId
        {
            get { return parentGroupId; }
            set { parentGroupId = value; }
        }

        /// <summary>
        /// Copied onto each ObsTreeNode when it is created; changing it afterwards doesn't update
        /// existing nodes.
        /// </summary>
        private string imageUrl = null;
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }

        /// <summary>
        /// Created empty on first read if nothing was assigned.
        /// </summary>
        private List<TreeMenuItem> menuItems = null;
        public List<TreeMenuItem> MenuItems
        {
            get
            {
                if (menuItems == null)
                {
                    menuItems = new List<TreeMenuItem>();
                }

                return menuItems;
            }
            set
            {
                if (menuItems == null)
                {
                    menuItems = new List<TreeMenuItem>();
                }

                menuItems = value;
            }
        }
        /// <summary>
        /// Client script strings attached to the tree's outer element as onclick and ondblclick in
        /// OnPreRender, only when non-empty.
        /// </summary>
        public string ClientClickEvent { get; set; }
        public string ClientDbClickEvent { get; set; }

        private bool Loaded
        {
            set { ViewState.Set<bool>("Loaded", value); }
            get { return ViewState.Get<bool>("Loaded"); }
        }

        /// <summary>
        /// Gets or sets the value that indicates wether to store full path of the nodes.By the default this path is not stored and
        /// for that reason the Groups names cannot contains '\'.
        /// </summary>
        public bool StoreFullNodePath
        {
            get { return this.ViewState.Get<bool>("StoreFullNodePath", false); }
            set { this.ViewState.Set<bool>("StoreFullNodePath", value); }
        }




        /// <summary>
        /// If ChildControlsCreated was false before base initialization, it is forced back to false
        /// so a flag set during base.OnInit doesn't stop child controls from being created later.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            var state = ChildControlsCreated;
            base.OnInit(e);
            if (!state)
            {
                ChildControlsCreated = false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ShowExpandCollapse = true;
            // Lets expanding a node fetch its children by a client callback instead of a full
            // postback when the browser supports it.
            PopulateNodesFromClient = true;
        }

        /// <summary>
        /// Expects an ObsTreeNode whose Value holds a numeric group id, as the Group setter writes
        /// it. A node that already has children isn't filled again, which avoids duplicate child
        /// nodes.
        /// </summary>
        protected override void OnTreeNodePopulate(TreeNodeEventArgs e)
        {
            ObsTreeNode node = e.Node as ObsTreeNode;
            //Populate only when required
            if (node.ChildNodes.Count == 0)
            {
                var childGroup = this.ObsService.GetGroupById(int.Parse(node.Value));
                PopulateNode(node, childGroup);
                base.OnTreeNodePopulate(e);
            }
        }

        /// <summary>
        /// Nodes the base TreeView creates itself are also ObsTreeNodes, with the owner's image and
        /// populate-on-demand settings but no Group.
        /// </summary>
        protected override TreeNode CreateNode()
        {
            return new ObsTreeNode(this, false);
        }
        protected override void OnPreRender(EventArgs e)
        {
            NodeStyle.CssClass = "expressionTreeNode";
            HoverNodeStyle.CssClass = "HoveredNode";
            SelectedNodeStyle.CssClass = "SelectedNode";
            CssClass = "expressionTree";

            if (!string.IsNullOrEmpty(ClientClickEvent))
            {
                this.Attributes.Add("onclick", ClientClickEvent);
            }

            if (!string.IsNullOrEmpty(ClientDbClickEvent))
            {
                this.Attributes.Add("ondblclick", ClientDbClickEvent);
            }

            // The root is added before base.OnPreRender runs, and the menu is built afterwards.
            EnsureRootNodePopulated();
            base.OnPreRender(e);

            if (MenuItems != null && MenuItems.Count > 0)
            {
                BuildMenu();
            }
            DesignUtils.RegisterStyleSheet(this.Page, "TreeStyle", "~/Web/UI/Resources/Styles/Tree/TreeStyle.css");
        }



        private void EnsureRootNodePopulated()
        {
            if (Nodes.Count == 0)
            {
                PopulateRootNode();
            }
        }

        /// <summary>
        /// Loads the root group, adds it as the only top-level node and expands it.
        /// </summary>
        private void PopulateRootNode()
        {

            var rootGroup = this.ObsService.GetGroupById(this.parentGroupId);

            var rootNode = CreateObsNode(rootGroup);

            Nodes.Add(rootNode);
            rootNode.Expand();
        }

        private ObsTreeNode CreateObsNode(Group group)
        {
            return new ObsTreeNode(this, false) { Group = group };
        }

        private void PopulateNode(TreeNode parentNode, Group parentGroup)
        {

            // Only members that are Group objects become nodes, ordered by DisplayName.
            foreach (var childGroup in parentGroup.Members.OfType<Group>().OrderBy(g => g.DisplayName))
            {
                var childNode = CreateObsNode(childGroup);

                parentNode.ChildNodes.Add(childNode);
            }
        }

        private class ObsTreeNode : TreeNode
        {
            private ObsTree owner;

            private ObsTree Owner
            {
                get { return owner; }
            }

            private Group group;

            public Group Group
            {
                get
                {
                    return group;
                }

                // A non-null group sets Value to its id and Text to its HTML-encoded display name;
                // a null group leaves both unchanged.
                set
                {
                    this.group = value;
                    if (this.group != null)
                    {
                        this.Value = group.GroupId.ToString();
                        this.Text = AntiXss.HtmlEncode(group.DisplayName);
                    }
                }
            }

            public ObsTreeNode(TreeView owner, bool isRoot)
                : base(owner, isRoot)
            {
                // The owner is expected to be an ObsTree, because InitializeNode reads its
                // ImageUrl.
                this.owner = owner as ObsTree;
                InitializeNode();
            }

            private void InitializeNode()
            {
                this.ImageUrl = this.Owner.ImageUrl;
                PopulateOnDemand = true;
                NavigateUrl = "javascript:void(0);";
                Target = "_self";
            }

            /// <summary>
            /// Writes a hidden, disabled text input before the node's own markup. The text
            /// attribute holds the decoded name, since Text is stored encoded, and WriteAttribute
            /// encodes it again for the markup. The path attribute is written only when
            /// StoreFullNodePath is on and the node has a Group.
            /// </summary>
            protected override void RenderPreText(HtmlTextWriter writer)
            {
                writer.WriteBeginTag("input");
                writer.WriteAttribute("type", "text");
                writer.WriteAttribute("style", "display:none;");
                writer.WriteAttribute("disabled", "disabled");
                writer.WriteAttribute("value", this.Value, true);
                writer.WriteAttribute("text", HttpUtility.HtmlDecode(this.Text), true);

                if (this.Owner.StoreFullNodePath)
                {
                    if (this.Group != null)
                    {
                        writer.WriteAttribute("path", this.Group.Path, true);
                    }
                }

                writer.Write(" />");
                base.RenderPreText(writer);
            }
        }

        /// <summary>
        /// Builds a ul with one li and link per menu item and adds it to the tree's controls. A
        /// startup script then calls the jQuery contextMenu plugin on the anchors inside the tree's
        /// client element, pointing it at the list's client id.
        /// </summary>
        private void BuildMenu()
        {
            HtmlGenericControl ulMenu = new HtmlGenericControl("ul");
            ulMenu.ID = "myMenu";
            ulMenu.Attributes.Add("class", "contextMenu");
            foreach (var item in this.MenuItems)
            {
                HtmlGenericControl li = new HtmlGenericControl("li");
                li.Attributes.Add("class", item.CssClass);
                HyperLink link = new HyperLink();
                link.Style.Add("background-image", "url(" + item.ImageUrl + ")");
                link.Target = "#" + item.Text;
                link.Attributes.Add("onclick", item.OnClientClick);
                link.Text = item.Text;
                li.Controls.Add(link);
                ulMenu.Controls.Add(li);
            }

            this.Controls.Add(ulMenu);
            StringBuilder sb = new StringBuilder();
            sb.Append(@"var $ = jQuery.noConflict();
	");
            sb.Append(@"$(document).ready(function() 
 { 
 ");
            sb.AppendFormat("$(\"#{0} A\").contextMenu( \n", this.ClientID);
            sb.Append("{ menu: ");
            sb.AppendFormat("'{0}'", ulMenu.ClientID);
            sb.Append(" \n }) });");

            // With a ScriptManager on the page, registration goes through it so the script also
            // runs after partial postbacks. The key includes UniqueID, so several trees on one
            // page keep separate scripts.
            if (ScriptManager.GetCurrent(Page) != null)
            {
                ScriptManager.RegisterStartupScript(this, typeof(Control), "menu" + this.UniqueID, sb.ToString(), true);
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(typeof(Page), "menu" + this.UniqueID, sb.ToString(), true);
            }
        }
    }
}
