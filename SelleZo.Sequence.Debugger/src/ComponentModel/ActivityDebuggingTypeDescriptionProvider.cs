using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// The debugger's properties of an activity in a paused run: the activity's properties and the
	/// values of its instance in the run (the one selected, else the activity's latest). A
	/// specialised provider adds, in <see cref="AddInstanceValues"/>, what its activity has beyond
	/// these.
	/// </summary>
	public class ActivityDebuggingTypeDescriptionProvider : TypeDescriptionProvider
	{
		protected const string InstanceCategory = "Activity instance";

		public ICustomTypeDescriptor GetTypeDescriptor(WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			if (activityInstance == null && workflowInstance != null)
			{
				activityInstance = workflowInstance.ActivityInstances.LastOrDefault(i => i.ActivityId == activity.Id);
			}

			var descriptor = new DebuggingTypeDescriptor();
			descriptor.AddProperties("Activity", activity);
			if (activityInstance != null)
			{
				descriptor.AddValues(InstanceCategory, activityInstance);
				AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			}
			return descriptor;
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return GetTypeDescriptor(null, null, (Activity)instance);
		}

		protected virtual void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
		}

		/// <summary>
		/// The names of the activities the run went on to from the instance.
		/// </summary>
		protected static IEnumerable<string> FollowedActivities(WorkflowInstance workflowInstance, ActivityInstance activityInstance)
		{
			return workflowInstance.ActivityInstances.Where(i => i.SourceActivityInstanceId == activityInstance.Id).Select(i => i.Activity.Name).ToList();
		}
	}
}
