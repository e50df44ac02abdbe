/*
 * Splits a web method binding's node into two unselectable group nodes, Headers first and Body
 * second. FindNode relies on that order when it reads ChildNodes[0] and ChildNodes[1]. Header
 * members are populated eagerly, and Body holds what the base method node would produce.
 */
using System.Linq;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Dynamic;


namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    public class WebMethodBindingTreeNode : MethodBindingTreeNode
    {
        public WebMethodBindingTreeNode(BindingTreeView owner, WebMethodBinding binding)
            : base(owner, binding)
        { }

        protected override void PopulateChildNodes(TreeNodeCollection coll)
        {
            PopulateHeaders(coll);
            PopulateBody(coll);
        }

        public override BindingTreeNode FindNode(string[] path, int index)
        {
            // Populating on demand ensures both group nodes exist before they are indexed.
            if (!Populated)
                Populate();

            string current = path[index];

            // A segment naming a group resolves to this method node itself.
            if (current == ChildNodes[0].Value || current == ChildNodes[1].Value)
                return this;

            // Otherwise the previous segment picks the group: for the path [..., "Headers", "x"]
            // at the index of "x", this returns the header child valued "x", or null if there is
            // none.
            if (index > 0)
            {
                if (path[index - 1] == "Headers")
                    return ChildNodes[0].ChildNodes.OfType<BindingTreeNode>().FirstOrDefault(n => n.Value == current);

                if (path[index - 1] == "Body")
                    return ChildNodes[1].ChildNodes.OfType<BindingTreeNode>().FirstOrDefault(n => n.Value == current);
            }

            return null;
        }

        void PopulateHeaders(TreeNodeCollection coll)
        {
            TreeNode hnode = new TreeNode("Headers");
            hnode.SelectAction = TreeNodeSelectAction.None;

            coll.Add(hnode);

            foreach (MemberBinding bind in ((WebMethodBinding)Binding).Headers)
            {
                BindingTreeNode node = Owner.CreateNodeFromBinding(bind);
                hnode.ChildNodes.Add(node);
                node.Populate();
            }

            hnode.Expand();
        }


        void PopulateBody(TreeNodeCollection coll)
        {
            TreeNode bnode = new TreeNode("Body");
            bnode.SelectAction = TreeNodeSelectAction.None;

            coll.Add(bnode);

            base.PopulateChildNodes(bnode.ChildNodes);

            bnode.Expand();
        }
    }
}
