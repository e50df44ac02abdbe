/*
 * Adds data entries for data-bound activities next to the metadata branch. Populate first builds
 * the metadata node through the base, then calls PopulateData, which by default lists database
 * table columns and which subclasses override to show other data. "Data" is removed from the
 * metadata list because its contents appear directly under the parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions;
using System.Reflection;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Design.Expressions
{
    public class DataBoundActivityExpressionTreeDesigner : ActivityViewExpressionTreeDesigner
    {
        public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            base.Populate(parent, tree, expression, info, parentExpression);
            // Order matters: the metadata node comes first, and the data nodes follow as its
            // siblings under the same parent.
            PopulateData(parent, tree, expression, info, parentExpression);
        }

        protected virtual void PopulateData(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            // NormalizeProperty is called with "Data" before the table designer resolves the data
            // source from the same expression.
            NormalizeProperty("Data", expression, tree);
            var dataDesigner = new DbTableDataViewExpressionTreeDesigner();
            dataDesigner.Populate(parent, tree, expression, info, parentExpression);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Data");
        }
    }
}
