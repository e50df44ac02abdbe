using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Base of the activity validators: validates the activity as a workflow element (members,
	/// rules, extensions, under the activity's name and expression context); derived validators add
	/// the checks of their activity type in ValidateInstance.
	/// </summary>
	public class ActivityValidator : WorkflowElementValidator
	{
		protected internal ActivityValidator(Activity instance)
			: base(instance)
		{
		}

		protected new Activity Instance
		{
			get { return (Activity)base.Instance; }
		}
	}
}
