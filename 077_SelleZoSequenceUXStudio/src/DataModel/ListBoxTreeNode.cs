using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.DataModel
{
    /// <summary>
    /// A node of the data model toolbox's tree: a query, a template or a property of the form's data
    /// model, which can be disabled.
    /// </summary>
    public class ListBoxTreeNode : TreeNode
    {
        public ListBoxTreeNode()
        {
            Enabled = true;
        }

        public ListBoxTreeNode(string text, ListBoxTreeNodeType nodeType, bool enabled)
            : base(text)
        {
            NodeType = nodeType;
            Enabled = enabled;
        }

        public ListBoxTreeNode(string text, string value, ListBoxTreeNodeType nodeType, bool enabled)
            : base(text, value)
        {
            NodeType = nodeType;
            Enabled = enabled;
        }

        public ListBoxTreeNode(string text, string value, string imageUrl, ListBoxTreeNodeType nodeType, bool enabled)
            : base(text, value, imageUrl)
        {
            NodeType = nodeType;
            Enabled = enabled;
        }

        public ListBoxTreeNode(string text, string value, string imageUrl, string navigateUrl, string target, ListBoxTreeNodeType nodeType, bool enabled)
            : base(text, value, imageUrl, navigateUrl, target)
        {
            NodeType = nodeType;
            Enabled = enabled;
        }

        /// <summary>What the node stands for.</summary>
        public ListBoxTreeNodeType NodeType { get; set; }

        /// <summary>Whether the node can be picked.</summary>
        public bool Enabled { get; set; }

        /// <summary>The client script a double click on the node runs.</summary>
        public virtual string OnDblClientClick { get; set; }
    }
}
