/*
 * Retypes a method call that yields an activity-view enumerable so that it matches the concrete
 * view of the activity it refers to. Normalize asks the parse scope for the Workflow tied to the
 * expression. GetActivity then finds the Activity in one of two ways: from the scope when the call
 * has no arguments, or by the constant string name in its first argument. The activity's view
 * supplies the concrete type. The Activity is then stored against the returned expression, so
 * later normalizers can find it by searching that expression.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a property, method or field that returns an ActivityViewEnumerable instance.
    /// </summary>
    internal sealed class ActivityEnumerableExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            Workflow workflow = context.Scope.Find(expression, typeof(Workflow)) as Workflow;

            if (workflow != null)
            {
                ActivityView activityView = GetActivity(expression, workflow, context);

                if (activityView != null)
                {
                    Type activityViewType = activityView.GetType();

                    // The call is wrapped only when the view's runtime type differs from the
                    // call's declared type. For example, a declared ActivityViewEnumerable whose
                    // view is of subclass T becomes new ActivityViewEnumerable<T>(call), built
                    // through the non-public one-argument constructor.
                    if (activityViewType != expression.Type)
                    {
                        expression = Expression.New(typeof(ActivityViewEnumerable<>).MakeGenericType(activityViewType).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(ActivityViewEnumerable) }, null), expression);

                        context.WellKnownTypes.Add(activityViewType);
                    }

                    // The activity is stored whether or not wrapping happened, always against the
                    // expression that is returned.
                    context.Scope.Add(expression, typeof(Activity), activityView.Activity);
                }
            }

            return expression;
        }

        private ActivityView GetActivity(Expression expression, Workflow workflow, ExpressionParseContext context)
        {
            MethodCallExpression m = expression as MethodCallExpression;

            if (m != null && typeof(ActivityViewEnumerable).IsAssignableFrom(m.Method.ReturnType))
            {
                Activity activity = null;

                // With no arguments, the activity must already be recorded in the scope for this
                // expression or one of its parts.
                if (m.Arguments.Count == 0)
                {
                    activity = context.Scope.Find(expression, typeof(Activity)) as Activity;
                }
                else
                {
                    // A first argument that is not a constant string leaves the activity null, so
                    // Normalize returns the expression unchanged.
                    if ((m.Arguments[0].NodeType == ExpressionType.Constant) && (m.Arguments[0].Type == typeof(string)))
                    {
                        string activityName = (string)((ConstantExpression)m.Arguments[0]).Value;
                        activity = workflow.GetActivityByName(activityName);

                        if (activity == null)
                        {
                            throw SelleZo.Sequence.Utility.ThrowUtil.ActivityDoesNotExist(activityName);
                        }
                    }
                }

                if (activity != null)
                {
                    return activity.GetView();
                }
            }

            return null;
        }
    }
}
