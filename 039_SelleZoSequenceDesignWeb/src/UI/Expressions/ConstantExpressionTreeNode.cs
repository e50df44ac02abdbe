/*
 * Tree node for constant expressions that reports void as its type; built with an owner, it is
 * always created as a non-root node.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ConstantExpressionTreeNode : ExpressionTreeNode
    {
        public ConstantExpressionTreeNode()
        {
        }

        public ConstantExpressionTreeNode(TreeView owner)
            : base(owner, false)
        {

        }

        public override Type Type
        {
            get
            {
                return typeof(void);
            }
        }
    }
}
