namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// A task activity's instance adds, to its form's values, the task messages it sent.
	/// </summary>
	public class TaskActivityDebuggingTypeDescriptionProvider : FormActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			base.AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			AddMessages(descriptor, activityInstance);
		}
	}
}
