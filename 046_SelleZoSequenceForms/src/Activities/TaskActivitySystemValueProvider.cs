/*
 * Supplies system values for task-bound entity properties. A property whose data source name
 * matches "fldAIId", ignoring case, resolves to the task instance id. Every other property falls
 * back to the activity-level provider, built from the task's activity instance.
 */
using System;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Forms.Activities
{
	internal class TaskActivitySystemValueProvider : FormActivitySystemValueProvider
	{
		public TaskActivitySystemValueProvider(TaskInstance taskInstance) : base(taskInstance.ActivityInstance)
		{
			this.taskInstance = taskInstance;
		}

		private TaskInstance taskInstance;

		internal override bool IsSupported(EntityProperty member)
		{
			if (string.Equals(member.DataSourceName, "fldAIId", System.StringComparison.OrdinalIgnoreCase))
				return true;

			return base.IsSupported(member);
		}

		internal override object GetValue(EntityProperty member)
		{
			if (string.Equals(member.DataSourceName, "fldAIId", System.StringComparison.OrdinalIgnoreCase))
				return taskInstance.Id;

			return base.GetValue(member);
		}
	}
}
