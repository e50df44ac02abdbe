/*
 * Casts an expression to the runtime type of the current RuntimeExpression's Input object and
 * registers that type as well known, so members of the actual input type can be resolved. With no
 * runtime expression or a null Input, the expression is returned unchanged.
 */
using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// RuntimeExpressionInputNormalizerAttribute.
    /// </summary>
    internal sealed class RuntimeExpressionInputNormalizerAttribute : ExpressionNormalizerAttribute
    {
        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            var rt = context.RuntimeExpr;
            if (rt != null && rt.Input != null)
            {
                var inputType = rt.Input.GetType();
                context.WellKnownTypes.Add(inputType);
                return Expression.Convert(expression, inputType);
            }

            return expression;
        }
    }
}
