/*
 * Abstract ApplicationException base for plan execution failures; its protected constructors let
 * only subclasses, such as AllocationStatementEvaluationException, create instances.
 */
using System;

namespace SelleZo.Sequence.HotOperations
{
    public abstract class PlanExecutionException : ApplicationException
    {
        protected PlanExecutionException() { }
        protected PlanExecutionException(string message) : base(message) { }
        protected PlanExecutionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
