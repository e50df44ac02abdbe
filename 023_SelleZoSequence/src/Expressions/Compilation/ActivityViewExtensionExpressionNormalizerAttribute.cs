/*
 * When the parse scope ties an Activity to the expression, the activity is registered under the
 * IExtensibleWorkflowElement key and the expression is cast to ActivityExtensionViewDictionary.
 * Otherwise the expression is returned as it is.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System.Linq.Expressions;

    /// <summary>
    /// Acts as placeholder for dynamic expression generation
    /// </summary>
    internal class ActivityViewExtensionExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            Activity activity = context.Scope.Find(expression, typeof(Activity)) as Activity;

            if (activity != null)
            {
                context.Scope.Add(expression, typeof(IExtensibleWorkflowElement), activity);
                return Expression.Convert(expression, typeof(ActivityExtensionViewDictionary));
            }

            return expression;
        }
    }
}
