/*
 * Binds an ExpressionParameter by evaluating its Value delegate against the RuntimeExpression
 * stored on the request. The result is written into the parameters dictionary under the
 * parameter's name. When the request carries a DataStreamContext, the work is first moved onto
 * that context's SynchronizationContext; otherwise it runs inline.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Expressions;
	using Utility;

	internal sealed class ExpressionParameterBinding : IParameterBinding
	{
		public Task ExecuteBindingAsync(IDictionary<string, object?> parameters, IParameterBindingContext context)
		{
			var dsContext = context.Request.GetProperty<DataStreamContext>(DataStreamPropertyKeys.DataStreamContext);
			if (dsContext != null)
            {
				//
				// Switch back to thread that bootstrap DataStreams. This bootstrapper must have apply SynchronizationContext.
				// This approach is require to support async/await on code that call SQL Server
				//
				SynchronizationContext.SetSynchronizationContext(dsContext.SynchronizationContext);

				// FromCurrentSynchronizationContext schedules the continuation on the context just
				// installed, so dsContext.SynchronizationContext must be non-null or this throws
				// InvalidOperationException. The returned task is the continuation wrapping the
				// inner task.
				return Task.FromResult<object?>(null)
					.ContinueWith(_ => ExecuteBindingWithContextAsync(parameters, context), 
						CancellationToken.None,
						TaskContinuationOptions.AttachedToParent, 
						TaskScheduler.FromCurrentSynchronizationContext());
			}

            return ExecuteBindingWithContextAsync(parameters, context);
        }

        private Task ExecuteBindingWithContextAsync(IDictionary<string, object?> parameters, IParameterBindingContext context)
        {
            var expressionParameter = (ExpressionParameter)context.ParameterDescriptor.Parameter;

            var expression = context.Request.GetProperty<RuntimeExpression>(DataStreamPropertyKeys.RuntimeExpression);
            if (expression == null)
            {
                throw ThrowUtil.ExpressionParameterRuntimeExpressionIsRequired(expressionParameter.Name);
            }

            // An existing entry with the same name is overwritten.
            parameters[expressionParameter.Name] = expressionParameter.Value(expression);
            return Task.FromResult<object?>(null);
        }
    }
}
