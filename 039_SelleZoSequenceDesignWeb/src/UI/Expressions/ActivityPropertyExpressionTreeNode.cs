/*
 * Tree node for one activity property in the expression tree. It keeps the activity and the
 * property's declared type and reports ActivityProperties as its node type. It returns that type
 * as Type, so the base class picks the Value prefix and decides selectability from it.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI.WebControls;

    public class ActivityPropertyExpressionTreeNode : ExpressionTreeNode
    {
        Activity activity;
        Type propertyType;

        public ActivityPropertyExpressionTreeNode() { }

        public ActivityPropertyExpressionTreeNode(Activity activity, Type propertyType, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.activity = activity;
            this.propertyType = propertyType;
        }

        public override ExpressionTreeNodeType NodeType
        {
            get { return ExpressionTreeNodeType.ActivityProperties; }
        }

        public Activity Activity
        {
            get { return activity; }
        }

        public override Type Type
        {
            get { return propertyType; }
        }
    }
}
