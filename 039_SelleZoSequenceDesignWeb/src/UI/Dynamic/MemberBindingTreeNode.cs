/*
 * Node for a member binding, whose children are the node the owning tree view creates for the
 * member's type binding.
 */
using SelleZo.Sequence.Dynamic;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    public class MemberBindingTreeNode : NamedTypeBindingTreeNode
    {
        public MemberBindingTreeNode(BindingTreeView owner, MemberBinding binding) : base(owner, binding) { }

        protected override void PopulateChildNodes(TreeNodeCollection coll)
        {
            MemberBinding mb = (MemberBinding)Binding;
            BindingTreeNode node = Owner.CreateNodeFromBinding(mb.TypeBinding);
            // A null node adds no children.
            if (node != null)
                node.PopulateTo(coll);
        }
    }
}
