/*
 * Recognizes entity expressions and visits them, passing an SqExpressionInfo along with each
 * visit.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions.Compilation
{
	interface IEntityExpressionHelper
    {
        bool IsEntityExpression(Expression expression);

        void Visit(SqExpressionInfo info, Expression expression);
    }
}
