/*
 * Fills the expression tree's parameter branch for message templates, with one node for each entry
 * in MessageTemplateExpressionProperties.PropertiesTable, sorted by key. Each node uses "@" plus
 * the key as both its text and its expression, which is the form the template editor's client
 * script receives, for example '@body'.
 */
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    internal sealed class MessageTemplateExpressionPropertiesTreeDesigner : IExpressionTreeDesigner
    {
        public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, String parentExpression)
        {
            parent.Text = "(parameters)";
            parent.Expression = string.Empty;

            foreach (var kvp in MessageTemplateExpressionProperties.PropertiesTable.OrderBy(m => m.Key))
            {
                IExpressionTreeNode node = null;
                var expressionText = "@" + kvp.Key;

                node = tree.Factory.CreateParameterNode(expressionText, expressionText);
                
                // Only nodes whose value type is MessageOneClickActionView are set to populate on
                // demand.
                node.PopulateOnDemand = (kvp.Value == typeof(MessageOneClickActionView));
                parent.AddChildNode(node);
            }
        }
    }
}
