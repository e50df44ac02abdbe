/*
 * Fills a type binding's node with one child per member binding, then one per method binding. Each
 * child is built by the owning tree view and populated at once, so one call builds the whole
 * subtree.
 */
using System.Web.UI.WebControls;

using SelleZo.Sequence.Dynamic;


namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    public class TypeTypeBindingTreeNode : TypeBindingTreeNode
    {
        public TypeTypeBindingTreeNode(BindingTreeView owner, TypeTypeBinding binding)
            : base(owner, binding)
        { }

        protected override void PopulateChildNodes(TreeNodeCollection coll)
        {
            TypeTypeBinding tbind = (TypeTypeBinding)Binding;

            // A null type binding gets no children.
            if (tbind.IsNull)
                return;

            BindingTreeNode node;

            foreach (MemberBinding mbind in tbind.Members)
            {
                node = Owner.CreateNodeFromBinding(mbind);
                coll.Add(node);
                node.PopulateTo(node.ChildNodes);
            }

            foreach (MethodBinding mtbind in tbind.Methods)
            {
                node = Owner.CreateNodeFromBinding(mtbind);
                coll.Add(node);
                node.PopulateTo(node.ChildNodes);
            }
        }
    }
}
