/*
 * Fills an expression tree node with the parameters of an entity parameter builder. It acts only
 * when the tree's runtime input is an EntityParameterBuilderDictionary; otherwise the node is left
 * unchanged.
 */
using System.Linq.Expressions;
using System.Web;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	sealed class EntityParameterBuilderExpressionTreeDesigner : IExpressionTreeDesigner
	{
		public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
            var dictionary = tree.ParseContext.RuntimeExpr.Input as EntityParameterBuilderDictionary;
            if (dictionary != null)
			{
                // The parent becomes a "(parameters)" header with an empty expression. Each
                // parameter becomes a child whose text and expression are both "@" plus its name,
                // e.g. "@Id".
                parent.Text = "(parameters)";
                parent.Expression = string.Empty;
                foreach (var p in dictionary.Parameters)
                {
                    string expr = "@" + p.Name;
                    var node = tree.Factory.CreateParameterNode(expr, expr);
                    parent.AddChildNode(node);
                }
			}
		}
	}
}
