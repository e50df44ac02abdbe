/*
 * Chooses the authorization context for a workflow instance from its space's mode:
 * OrganizationBased gets the organization context, and every other mode gets the role-based one.
 */
namespace SelleZo.Sequence.Security
{
	internal static class WorkflowAuthorizationContextFactory
	{
		#region Internal Methods

		internal static WorkflowAuthorizationContext Create(WorkflowInstance workflowInstance, int userId)
		{
			if (workflowInstance.Workflow.Space.Authorization.AuthorizationMode == WorkflowSpaceAuthorizationMode.OrganizationBased)
			{
				return new OrganizationBasedWorkflowAuthorizationContext(workflowInstance, userId);
			}

			return new RoleBasedWorkflowAuthorizationContext(workflowInstance, userId);
		}

		#endregion
	}
}
