/*
 * Builds the data branch for error handler activities. It lists the Data and HasException members
 * of ErrorHandlerActivityView, followed by the members of ExceptionView, all added directly under
 * the parent. The metadata list drops "Exception" and "HasException", and the base drops "Data",
 * so these values are not shown twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Expressions
{
    public class ErrorHandlerActivityExpressionTreeDesigner : DataBoundActivityExpressionTreeDesigner
    {
        protected override void PopulateData(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            // These property names must match public properties of ErrorHandlerActivityView,
            // because GetProperty returns null for a name it cannot find.
            PropertyInfo dataProperty = typeof(ErrorHandlerActivityView).GetProperty("Data");
            IExpressionTreeNode node = tree.Factory.CreateMemberNode(dataProperty.DeclaringType, dataProperty.Name, dataProperty.GetPropertyOrFieldType(), parentExpression);
            parent.AddChildNode(node);

            PropertyInfo hasException = typeof(ErrorHandlerActivityView).GetProperty("HasException");
            node = tree.Factory.CreateMemberNode(hasException.DeclaringType, hasException.Name, hasException.GetPropertyOrFieldType(), parentExpression);
            parent.AddChildNode(node);

            ObjectExpressionTreeDesigner designer = new ObjectExpressionTreeDesigner();
            // The exception members are added at the same level as Data and HasException, not
            // under a separate node.
            designer.PopulateObject(typeof(ExceptionView), parent, tree, expression, info, parentExpression);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Exception" && m.Name != "HasException");
        }
    }
}
