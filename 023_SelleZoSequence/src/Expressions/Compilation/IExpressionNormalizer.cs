using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// IExpressionNormalizer Interface.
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
