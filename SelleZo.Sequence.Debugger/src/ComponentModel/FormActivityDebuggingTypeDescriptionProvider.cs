namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// A form activity's instance adds the user who holds its form.
	/// </summary>
	public class FormActivityDebuggingTypeDescriptionProvider : OperationalActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			base.AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			descriptor.Add(InstanceCategory, "Fetched by", () => activityInstance.FetchedBy);
		}
	}
}
