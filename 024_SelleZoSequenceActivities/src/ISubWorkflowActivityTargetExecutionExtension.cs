using System.Collections.Generic;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Extension of an activity that a sub-workflow activity can write mapped values into: the
	/// values (keyed by the target field expression) are assigned in the given context.
	/// </summary>
	public interface ISubWorkflowActivityTargetExecutionExtension : IWorkflowElementExtension
	{
		void Execute(AssignContext context, IDictionary<string, SqExpression> values);
	}
}
