/*
 * Type-based tree node that reports itself as a data source and is never treated as primitive. It
 * renders its expression by calling the two-argument RenderExpression overload with false.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;

    public class DataSourceExpressionTreeNode : TypeExpressionTreeNode
    {
        public DataSourceExpressionTreeNode(Type type, TreeView owner)
            : base(type, owner)
        {
        }

        public override ExpressionTreeNodeType NodeType
        {
            get
            {
                return ExpressionTreeNodeType.DataSource;
            }
        }

        protected override bool IsPrimitive
        {
            get { return false; }
        }

        protected override void RenderExpression(HtmlTextWriter writer)
        {
            RenderExpression(writer, false);
        }
    }
}
