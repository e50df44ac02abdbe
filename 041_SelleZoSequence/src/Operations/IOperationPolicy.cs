/*
 * Declares an access check that reports failure through a ref exception, and an executor factory.
 */
using System;

namespace SelleZo.Sequence.Operations;

public interface IOperationPolicy
{
	bool CheckAccess(OperationContext operationContext, ref Exception exception);
}
public interface IOperationExecutorFactory
{
	OperationExecutor CreateExecutor(object instance);
}
