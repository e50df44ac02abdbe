/*
 * Tree node for a data field that holds only the field's name. It always reports int as its type
 * and always counts as primitive, so it renders as selectable even when the owning tree disallows
 * complex types.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Utility;

    public class DataFieldExpressionTreeNode : ExpressionTreeNode
    {
        string fieldName;

        public DataFieldExpressionTreeNode() { }
        public DataFieldExpressionTreeNode(string fieldName, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.fieldName = fieldName;
        }

        public override ExpressionTreeNodeType NodeType
        {
            get { return ExpressionTreeNodeType.DataField; }
        }

        public string FieldName
        {
            get { return fieldName; }
        }

        protected override bool IsPrimitive
        {
            get
            {
                // Fields for now are not complex
                return true;
            }
        }

        public override Type Type
        {
            get { return typeof(int); }
        }

        /// <summary>
        /// Bypasses the base check of AllowComplexTypeSelection and always writes allowSelection as
        /// 1.
        /// </summary>
        protected override void RenderExpression(HtmlTextWriter writer)
        {
            base.RenderExpression(writer, true);
        }
    }
}
