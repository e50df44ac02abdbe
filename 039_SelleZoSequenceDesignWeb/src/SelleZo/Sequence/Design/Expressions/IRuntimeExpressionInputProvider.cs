/*
 * Declares a source of named input values for runtime expressions.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Design.Expressions
{
	public interface IRuntimeExpressionInputProvider
	{
		IDictionary<string, object> GetInput();
	}
}
