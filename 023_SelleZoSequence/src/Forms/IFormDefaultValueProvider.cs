/*
 * Evaluates an SqExpression to a field default value and exposes its RuntimeExpression context.
 */
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Forms
{
    public interface IFormDefaultValueProvider
	{
		RuntimeExpression Context { get; }

		object GetValue(SqExpression expression);
	}
}
