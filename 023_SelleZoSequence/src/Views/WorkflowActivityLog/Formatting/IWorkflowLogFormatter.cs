using System;

namespace SelleZo.Sequence.Views.WorkflowActivityLog.Formatting
{
	/// <summary>
	/// Writes a logged action's text from its format (a resource string) and arguments, for
	/// actions whose arguments need the workflow instance to be shown.
	/// </summary>
	public interface IWorkflowLogFormatter
	{
		string Format(IFormatProvider provider, string format, WorkflowInstance workflowInstance, object[] arguments);
	}
}
