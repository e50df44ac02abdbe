/*
 * Rewrites an expression tree by walking it and returning the replacement wherever the walk meets
 * the searched node.
 */
using System.Linq.Expressions;

namespace SelleZo.Sequence.Linq.Expressions
{
	/// <summary>
	/// Replaces every occurrence (by reference) of one node of a tree with another.
	/// </summary>
	internal sealed class ExpressionReplacer : System.Linq.Expressions.ExpressionVisitor
	{
		private readonly Expression searchFor;
		private readonly Expression replaceWith;

		private ExpressionReplacer(Expression searchFor, Expression replaceWith)
		{
			this.searchFor = searchFor;
			this.replaceWith = replaceWith;
		}

		internal static Expression Replace(Expression expression, Expression searchFor, Expression replaceWith)
		{
			return new ExpressionReplacer(searchFor, replaceWith).Visit(expression);
		}

		public override Expression Visit(Expression node)
		{
			// The replacement is returned without being visited, so any occurrence of searchFor
			// inside it stays as it is.
			return node == this.searchFor ? this.replaceWith : base.Visit(node);
		}
	}
}
