/*
 * Replaces the data branch for web service fault activities with a single FaultString member node
 * from WebServiceFaultActivityView. FaultString and Data are both removed from the metadata list,
 * so the fault text appears once, directly under the parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Expressions
{
    public sealed class WebServiceFaultActivityViewExpressionTreeDesigner : DataBoundActivityExpressionTreeDesigner
    {
        protected override void PopulateData(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            PropertyInfo stringProperty = typeof(WebServiceFaultActivityView).GetProperty("FaultString");

            IExpressionTreeNode node = tree.Factory.CreateMemberNode(stringProperty.DeclaringType, stringProperty.Name, stringProperty.PropertyType, parentExpression);
            parent.AddChildNode(node);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Data" && m.Name != "FaultString");
        }
    }
}
