namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// A sub-workflow activity's instance adds the sub-workflow's run it started (its id is the
	/// instance's value).
	/// </summary>
	public class SubWorkflowActivityDebuggingTypeDescriptionProvider : OperationalActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			base.AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			descriptor.Add(InstanceCategory, "Sub-workflow instance", () => activityInstance.Value);
		}
	}
}
