using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// An activity that calls a service's method (a consumer, listener or output activity) adds
	/// the method it calls.
	/// </summary>
	public class DynamicMethodActivityDebuggingTypeDescriptionProvider : OperationalActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			base.AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			var method = ((IDynamicMethodActivity)activity).Method;
			if (method != null)
			{
				descriptor.AddProperties("Method", method);
			}
		}
	}
}
