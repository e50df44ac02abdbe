using System;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.Administration
{
    using Rad.Web.UI;
    
    /// <summary>
    /// Tree context menu that stores the node type id or the node value, and its permission, in
    /// view state so they survive postbacks.
    /// </summary>
    partial class AdministrationTreeViewContextMenu : RadTreeViewContextMenu
    {
#if DUPLICATE_OF_TREE_NODE // AdministrationTreeViewContextMenu.TreeNode.cs holds these constructors (it sets TreeNodeType/TreeNodeValue)
        /// <summary>
        /// The parameterless constructor sets neither NodeTypeId nor NodeValue.
        /// </summary>
        public AdministrationTreeViewContextMenu()
        {
        }

        /// <summary>
        /// Menu for a node type; NodeValue remains unset.
        /// </summary>
        public AdministrationTreeViewContextMenu(String id, Guid nodeTypeId) : base()
        {
            ID = id;
            NodeTypeId = nodeTypeId;
        }

        /// <summary>
        /// Menu for a single node value; NodeTypeId remains unset.
        /// </summary>
        public AdministrationTreeViewContextMenu(String id, String nodeValue) : base()
        {
            ID = id;
            NodeValue = nodeValue;
        }

#endif
        public Guid NodeTypeId
        {
            get { return ViewState.Get<Guid>("NodeTypeId"); }
            private set { ViewState.Set<Guid>("NodeTypeId", value); }
        }

        public String NodeValue
        {
            get { return ViewState.Get<String>("NodeValue"); }
            private set { ViewState.Set<String>("NodeValue", value); }
        }

#if DUPLICATE_OF_TREE_NODE // AdministrationTreeViewContextMenu.TreeNode.cs holds Permission; this one's default, MenuPermissions.Edit, is no member of the enum there
        public MenuPermissions Permission
        {
            // Defaults to Edit when no permission has been set.
            get { return ViewState.Get<MenuPermissions>("Permission", MenuPermissions.Edit); }
            set { ViewState.Set<MenuPermissions>("Permission", value); }
        }
#endif
    }
}
