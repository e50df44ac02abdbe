/*
 * Adds one child node for each non-association property of the element type of the entity query
 * that the parse scope ties to an expression. Data-table element types get indexer expressions
 * with quoted names, and other types get dotted member access.
 */
using System.Linq.Expressions;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Parsing;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.Design.Expressions
{
	/// <summary>
	/// Represents an expression tree designer used to display a EntityQuery view.
	/// </summary>
	public class EntityQueryViewExpressionTreeDesigner : IExpressionTreeDesigner
	{
		public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			// Nothing is added when no EntityQuery is found or the query has no element type.
			EntityQuery query = tree.ParseContext.Scope.Find(expression, typeof(EntityQuery)) as EntityQuery;

			if (query != null)
			{
				EntityType type = query.ElementType;
				if (type != null)
				{
					foreach (EntityProperty member in type.Members)
					{
						if (!member.IsAssociation)
						{
							string name = member.Name;
							IExpressionTreeNode node = tree.Factory.CreateEntityPropertyNode(member, parentExpression);
							node.Text = name;
							if (query.ElementType.IsDataTable)
							{
								// Example: parent expression q and property Order"No give
								// q["Order""No"].
								node.Expression = parentExpression + "[\"" + FixMemberName(name) + "\"]";
							}
							else
							{
								// Here the name is used as it is, with no quote doubling.
								node.Expression = parentExpression + "." + name;
							}
							parent.AddChildNode(node);
						}
					}
				}
			}
		}

		private string FixMemberName(string memberName) => memberName.Replace("\"", "\"\"");
	}
}
