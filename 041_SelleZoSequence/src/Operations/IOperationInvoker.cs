/*
 * Declares invoking an operation with its context.
 */
namespace SelleZo.Sequence.Operations;

public interface IOperationInvoker
{
	void Invoke(OperationContext operationContext);
}
