/*
 * For an expression tied to an activity implementing IDynamicMethodActivity, records the
 * activity's method definition. It also records a one-element array holding that activity under
 * the CompiledMethodArguments key.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System.Linq.Expressions;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Dynamic;

    internal sealed class DynamicMethodActivityViewExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            IDynamicMethodActivity activity = context.Scope.Find(expression, typeof(Activity)) as IDynamicMethodActivity;

            if (activity != null)
            {
                MethodDefinition method = activity.Method;

                // An activity without a method leaves the scope untouched.
                if (method != null)
                {
                    context.Scope.Add(expression, typeof(MethodDefinition), method);
                    context.Scope.Add(expression, "CompiledMethodArguments", new object[] { activity });
                }
            }

            return expression;
        }
    }
}
