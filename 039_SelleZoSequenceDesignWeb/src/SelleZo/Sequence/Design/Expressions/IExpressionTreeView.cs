/*
 * Declares an expression tree view that gives its nodes the runtime expression, the parse context,
 * the node factory and the view settings.
 */
#region NS
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
#endregion NS

namespace SelleZo.Sequence.Design.Expressions
{
	public interface IExpressionTreeView
	{
		RuntimeExpression Runtime { get; }
		ExpressionParseContext ParseContext { get; }
		IExpressionTreeNodeFactory Factory { get; }
		ExpressionTreeViewSettings Settings { get; }
	}
}
