using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// Rewrites a parsed expression using the parse context; the aggregate attributes name the
    /// normalizers that implement this.
    /// </summary>
    public interface IExpressionNormalizer
    {
        // Methods

        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        Expression Normalize(Expression expression, ExpressionParseContext context);
    }
}
