/*
 * Finds the Activity that the expression refers to through the parse context's scope and returns
 * its view, or null when the scope yields no Activity.
 */
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
	internal sealed class ActivityGroupExpressionNormalizerAttribute : ActivityExpressionNormalizerAttribute
	{
		protected override ActivityView GetActivity(Expression expression, ExpressionParseContext context)
		{
			var activity = context.Scope.Find(expression, typeof(Activity)) as Activity;
			if (activity != null)
			{
				return activity.GetView();
			}

			return null;
		}
	}
}
