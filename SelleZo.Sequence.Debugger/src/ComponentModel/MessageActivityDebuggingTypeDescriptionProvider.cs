namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// A message activity's instance adds the messages it sent.
	/// </summary>
	public class MessageActivityDebuggingTypeDescriptionProvider : OperationalActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			base.AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			AddMessages(descriptor, activityInstance);
		}
	}
}
