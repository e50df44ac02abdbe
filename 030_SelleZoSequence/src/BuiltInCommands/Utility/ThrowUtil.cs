/*
 * Builds the exceptions of the built-in commands. Argument errors carry the name of the parameter
 * at fault, values are formatted into their messages with the current culture, and the two
 * activity-scope errors share one message with the command's name filled in.
 */
using System;
using System.Globalization;

namespace SelleZo.Sequence.BuiltInCommands.Utility
{
	/// <summary>
	/// The exceptions of the built-in commands, with the messages of this assembly's resources.
	/// Each method returns the exception; callers write "throw ThrowUtil.X(...)".
	/// </summary>
	internal static class ThrowUtil
	{
		internal static Exception ChangeWorkflowInstanceOwnerActivityTargetWorkflowInstanceIdCannotBeZero()
		{
			return new ArgumentException(Rs.ExTargetWorkflowInstanceIdCannotBeZero, "workflowInstanceId");
		}

		internal static Exception ChangeWorkflowInstanceOwnerActivityNewOwnerIdCannotBeZero()
		{
			return new ArgumentException(Rs.ExChangeProcessOwnerNewOwnerIdCannotBeZero, "newOwnerId");
		}

		internal static Exception ChangeWorkflowInstanceOwnerActivityNewOwnerDoesNotExist(int newOwnerId)
		{
			// The owner id is formatted into the message with the current culture, so the text
			// shows the id that was not found.
			return new ArgumentException(string.Format(CultureInfo.CurrentCulture, Rs.ExChangeProcessOwnerNewOwnerDoesNotExist, newOwnerId), "newOwnerId");
		}

		internal static Exception ChangeProcessStageTargetWorkflowInstanceIdCannotBeZero()
		{
			return new ArgumentException(Rs.ExTargetWorkflowInstanceIdCannotBeZero, "workflowInstanceId");
		}

		internal static Exception ChangeProcessStageNewStageDoesNotExist(string newStage)
		{
			return new ArgumentException(string.Format(CultureInfo.CurrentCulture, Rs.ExChangeProcessStageNewStageDoesNotExist, newStage), "newStage");
		}

		internal static Exception RedirectWorkflowTargetWorkflowInstanceIdLessOrEqualToZero()
		{
			// ArgumentOutOfRangeException takes the parameter name first and the message second,
			// the reverse of the ArgumentException calls above.
			return new ArgumentOutOfRangeException("workflowInstanceId", Rs.ExRedirectProcessTargetWorkflowInstanceIdLessOrEqualToZero);
		}

		internal static Exception ReplaceLeaverCommandNotInActivityScope()
		{
			// Both scope errors use the same message and differ only in the command name placed
			// into it.
			return new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Rs.ExCommandNotInActivityScope, Rs.CmReplaceLeaverCommandDisplayName));
		}

		internal static Exception SetVariableCommandNotInActivityScope()
		{
			return new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Rs.ExCommandNotInActivityScope, Rs.CmSetVariableCommandDisplayName));
		}
	}
}
