/*
 * Shows a parameter in the binding tree by placing the contents of its type binding's node
 * directly under the parameter, with no extra level for the type.
 */
using System.Web.UI.WebControls;

using SelleZo.Sequence.Dynamic;


namespace SelleZo.Sequence.Design.Web.UI.Dynamic
{
    public class ParameterBindingTreeNode : NamedTypeBindingTreeNode
    {
        public ParameterBindingTreeNode(BindingTreeView owner, ParameterBinding binding)
            : base(owner, binding)
        { }

        protected override void PopulateChildNodes(TreeNodeCollection coll)
        {
            ParameterBinding pbind = (ParameterBinding)Binding;

            BindingTreeNode typeNode = Owner.CreateNodeFromBinding(pbind.TypeBinding);

            // The owner may return no node for the type binding; the parameter then gets no
            // children.
            if (typeNode != null)
            {
                typeNode.PopulateTo(coll);
            }
        }


    }
}
