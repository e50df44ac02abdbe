/*
 * Declares a designer that fills an expression tree view beneath a parent node for a given
 * expression, its info and the parent expression text.
 */
#region NS

using System.Linq.Expressions;
using SelleZo.Sequence.Expressions;
#endregion NS

namespace SelleZo.Sequence.Design.Expressions
{
	public interface IExpressionTreeDesigner
	{
		void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression);
	}
}
