/*
 * Declares a handler that exposes read-only policies and invokes an operation context.
 */
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Operations;

public interface IOperationHandler
{
	ReadOnlyCollection<IOperationPolicy> Policies
	{
		get;
	}
	void Invoke(OperationContext operationContext);
}
