/*
 * Base for normalizers that find an activity view for an expression. When the view's runtime type
 * differs from the expression's static type, the expression is cast to it. The view's Activity is
 * then recorded in the parse scope under typeof(Activity). Subclasses only supply GetActivity.
 */
using System;
using System.Linq.Expressions;

using SelleZo.Sequence;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// ActivityExpressionNormalizerAttribute.
    /// </summary>
    internal abstract class ActivityExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        protected ActivityExpressionNormalizerAttribute()
        {
        }

        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            ActivityView activityView = GetActivity(expression, context);

            // When GetActivity returns null, the expression passes through unchanged and nothing
            // is added to the scope.
            if (activityView != null)
            {
                Type activityType = activityView.GetType();

                if (activityType != expression.Type)
                {
                    expression = Expression.Convert(expression, activityType);
                    context.WellKnownTypes.Add(activityType);
                }

                // The key is the converted node whenever a cast was made, which is also the node
                // returned, so later lookups must use that node.
                context.Scope.Add(expression, typeof(Activity), activityView.Activity);
            }

            return expression;
        }

        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        protected abstract ActivityView GetActivity(Expression expression, ExpressionParseContext context);
    }
}
