/*
 * Non-root tree node for a CLR type. It reports ObjectType as its node type and returns the Type
 * it was built with, which drives the base class's prefix and selectability rules.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI.WebControls;

    public class TypeExpressionTreeNode : ExpressionTreeNode
    {
        private Type type;

        public TypeExpressionTreeNode() { }
        public TypeExpressionTreeNode(Type type, System.Web.UI.WebControls.TreeView owner) : base(owner, false)
        {
            this.type = type;
        }

        public override ExpressionTreeNodeType NodeType
        {
            get
            {
                return ExpressionTreeNodeType.ObjectType;
            }
        }

        public override Type Type
        {
            get
            {
                return type;
            }
        }
    }
}
