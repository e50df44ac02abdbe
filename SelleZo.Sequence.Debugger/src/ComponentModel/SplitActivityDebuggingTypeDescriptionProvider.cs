namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// A split activity's instance adds the branches the run started.
	/// </summary>
	public class SplitActivityDebuggingTypeDescriptionProvider : ActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			descriptor.Add(InstanceCategory, "Branches started", () => FollowedActivities(workflowInstance, activityInstance));
		}
	}
}
