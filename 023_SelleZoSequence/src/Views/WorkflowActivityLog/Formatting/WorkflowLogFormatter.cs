using System;
using System.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views.WorkflowActivityLog.Formatting
{
	/// <summary>
	/// Writes the text of a logged action whose arguments name the instance's steps and users: a
	/// Guid argument is shown as the name of the instance's workflow activity with that id, an int
	/// as the display name of the user with that id (through the instance's engine); an id that
	/// names nothing, and any other argument, is shown as it is.
	/// </summary>
	internal sealed class WorkflowLogFormatter : IWorkflowLogFormatter
	{
		internal static readonly WorkflowLogFormatter Default = new WorkflowLogFormatter();

		/// <summary>
		/// Whether an action's arguments need the instance to be shown (an activity or a user id).
		/// </summary>
		internal static bool IsNeededFor(object[] arguments)
		{
			return arguments != null && arguments.Any(a => a is Guid || a is int);
		}

		public string Format(IFormatProvider provider, string format, WorkflowInstance workflowInstance, object[] arguments)
		{
			object[] shown = (arguments ?? new object[0]).Select(a => Show(a, workflowInstance)).ToArray();
			return string.Format(provider, format, shown);
		}

		static object Show(object argument, WorkflowInstance workflowInstance)
		{
			if (workflowInstance == null)
				return argument;

			if (argument is Guid)
			{
				Activity activity = workflowInstance.Workflow.GetActivity((Guid)argument);
				return activity != null ? activity.Name : argument;
			}

			if (argument is int)
			{
				IObsService obs = workflowInstance.Engine.GetService<IObsService>();
				User user = obs != null ? obs.GetUserByUserId((int)argument) : null;
				return user != null ? user.DisplayName : argument;
			}

			return argument;
		}
	}
}
