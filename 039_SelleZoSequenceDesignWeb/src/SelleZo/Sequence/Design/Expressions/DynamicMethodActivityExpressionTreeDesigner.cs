/*
 * Replaces the data branch of a dynamic method activity with the method view's tree. PopulateData
 * normalizes "Method" and delegates to MethodViewExpressionTreeDesigner, so no table columns are
 * listed. Both "Data" and "Method" are removed from the metadata list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Expressions
{
    public class DynamicMethodActivityExpressionTreeDesigner : DataBoundActivityExpressionTreeDesigner
    {
        protected override void PopulateData(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            NormalizeProperty("Method", expression, tree);

            var methodDesigner = new MethodViewExpressionTreeDesigner();
            methodDesigner.Populate(parent, tree, expression, info, parentExpression);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Data" && m.Name != "Method");
        }
    }
}
