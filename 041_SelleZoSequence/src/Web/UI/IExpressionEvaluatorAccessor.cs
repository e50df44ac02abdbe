/*
 * Declares getting an expression evaluator, given a flag named beforeFrameworkInitializedOnly.
 */
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Web.UI;

interface IExpressionEvaluatorAccessor
{
	IExpressionEvaluator GetExpressionEvaluator(bool beforeFrameworkInitializedOnly);
}
