/*
 * For sub-workflow activities, normalizes "SubWorkflowInstance" and then builds the standard
 * metadata branch through the base. No data branch is added.
 */
using System.Linq.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Expressions
{
    public class SubWorkflowActivityExpressionTreeDesigner : ActivityViewExpressionTreeDesigner
    {
        public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            NormalizeProperty("SubWorkflowInstance", expression, tree);
            base.Populate(parent, tree, expression, info, parentExpression);
        }
    }
}
