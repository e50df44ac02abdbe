using System.Web.UI;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Web.Compilation
{
	/// <summary>
	/// Evaluates an expression for a control of a page. The evaluator is the one of the nearest
	/// container that supplies one (a form control), else the one the page's data manager shares,
	/// else a plain evaluator; the data item, when given, is what the expression's data source
	/// holds.
	/// </summary>
	public sealed class SqExpressionBuilder
	{
		public object EvaluateExpression(string expression, Control control, object dataItem)
		{
			return GetEvaluator(control).Evaluate(expression, dataItem, null);
		}

		private static IExpressionEvaluator GetEvaluator(Control control)
		{
			for (var current = control; current != null; current = current.Parent)
			{
				var accessor = current as IExpressionEvaluatorAccessor;
				if (accessor != null)
				{
					var evaluator = accessor.GetExpressionEvaluator(false);
					if (evaluator != null)
						return evaluator;
				}
			}

			var dataManager = control == null ? null : DataManagerControl.GetCurrent(control);
			if (dataManager != null && dataManager.DataContextManager != null)
			{
				var evaluator = dataManager.DataContextManager.CommonServices.GetService<IExpressionEvaluator>();
				if (evaluator != null)
					return evaluator;
			}

			return new ExpressionEvaluator();
		}
	}
}
