using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates a task activity as the form activity it is (its form and data source); its task
	/// message is validated with its members.
	/// </summary>
	internal sealed class TaskActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			return new FormActivityValidator((TaskActivity)instance);
		}
	}
}
