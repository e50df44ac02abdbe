/*
 * Builds, without throwing, the exceptions for security failures: edits to read-only items,
 * unknown credential definitions and denied access to a workflow instance.
 */
using System;
using System.Globalization;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// The exceptions of the security classes.
	/// </summary>
	internal static partial class ThrowUtil
	{
		internal static Exception OperationOnReadOnlyItem()
		{
			return new InvalidOperationException(Rs.ExCommonOperationOnReadOnlyItem);
		}

		internal static Exception CredentialDefinitionDoesNotExist(string name)
		{
			return new ArgumentException(string.Format(CultureInfo.CurrentCulture, Rs.ExCredentialDefinitionDoesNotExist, name));
		}

		internal static Exception WorkflowInstanceUnauthorizedAccess(WorkflowInstance workflowInstance, AuthorizedActionQualifiedName action, int userId)
		{
			// workflowInstance must not be null. Its Id is written in the invariant culture, so
			// the message does not change with the thread's culture.
			return new UnauthorizedAccessException(Rs.ExWorkflowInstanceUnauthorizedAccess.Replace("{workflowInstanceId}", workflowInstance.Id.ToString(CultureInfo.InvariantCulture)));
		}
	}
}
