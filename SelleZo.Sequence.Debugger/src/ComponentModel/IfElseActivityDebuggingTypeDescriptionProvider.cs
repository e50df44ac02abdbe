namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// An if-else activity's instance adds the branch the run took.
	/// </summary>
	public class IfElseActivityDebuggingTypeDescriptionProvider : ActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			descriptor.Add(InstanceCategory, "Branch taken", () => FollowedActivities(workflowInstance, activityInstance));
		}
	}
}
