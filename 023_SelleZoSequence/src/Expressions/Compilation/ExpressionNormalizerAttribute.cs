using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// ExpressionNormalizerAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public abstract class ExpressionNormalizerAttribute : Attribute, IExpressionNormalizer
    {
        // Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionNormalizerAttribute"/> class.
        /// </summary>
        protected ExpressionNormalizerAttribute()
        {
        }

        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public abstract Expression Normalize(Expression expression, ExpressionParseContext context);
    }
}
