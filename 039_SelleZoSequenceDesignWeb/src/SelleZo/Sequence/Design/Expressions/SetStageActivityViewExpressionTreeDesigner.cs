/*
 * Replaces the data branch for set stage activities with two member nodes, OldStage and NewStage,
 * taken from SetStageActivityView. Those two members, along with Data, are removed from the
 * metadata list so each value appears only once.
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
    public class SetStageActivityViewExpressionTreeDesigner : DataBoundActivityExpressionTreeDesigner
    {
        protected override void PopulateData(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            PropertyInfo oldStageProperty = typeof(SetStageActivityView).GetProperty("OldStage");
            PropertyInfo newStageProperty = typeof(SetStageActivityView).GetProperty("NewStage");

            // The node type comes straight from PropertyType, in the order OldStage then NewStage.
            IExpressionTreeNode node = tree.Factory.CreateMemberNode(oldStageProperty.DeclaringType, oldStageProperty.Name, oldStageProperty.PropertyType, parentExpression);
            parent.AddChildNode(node);

            node = tree.Factory.CreateMemberNode(newStageProperty.DeclaringType, newStageProperty.Name, newStageProperty.PropertyType, parentExpression);
            parent.AddChildNode(node);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Data" && m.Name != "OldStage" && m.Name != "NewStage");
        }
    }
}
