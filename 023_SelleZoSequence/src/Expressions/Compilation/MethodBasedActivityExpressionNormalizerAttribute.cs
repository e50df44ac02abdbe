/*
 * Resolves the ActivityView for a call whose first argument is a constant string activity name.
 * The activity is looked up in the Workflow that the parse scope ties to the expression.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System.Linq.Expressions;
    using System.Reflection;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a method that returns an ActivityView with the activity specified.
    /// </summary>
    /// <remarks>Expects a MethodCallExpression that takes a string as its first parameter.</remarks>
    internal sealed class MethodBasedActivityExpressionNormalizerAttribute : ActivityExpressionNormalizerAttribute
    {
        protected override ActivityView GetActivity(Expression expression, ExpressionParseContext context)
        {
            MethodCallExpression m = expression as MethodCallExpression;

            // All four conditions are checked before the scope is searched. Failing any of them,
            // or finding no workflow, yields null rather than an error.
            if ((m != null) && typeof(ActivityView).IsAssignableFrom(m.Method.ReturnType) && ((m.Arguments.Count > 0) && ((m.Arguments[0].NodeType == ExpressionType.Constant) && (m.Arguments[0].Type == typeof(string)))))
            {
                Workflow workflow = context.Scope.Find(expression, typeof(Workflow)) as Workflow;

                if (workflow != null)
                {
                    string activityName = (string)((ConstantExpression)m.Arguments[0]).Value;

                    Activity activity = workflow.GetActivityByName(activityName);

                    if (activity == null)
                    {
                        // A name that is missing from the workflow is an error, unlike a missing
                        // workflow.
                        throw SelleZo.Sequence.Utility.ThrowUtil.ActivityDoesNotExist(activityName);
                    }

                    return activity.GetView();
                }
            }

            return null;
        }
    }
}
