/*
 * Checks the current workflow's design-time permissions for the ManageAttachedObjects and View
 * actions to decide whether derived pages may be opened.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ExternalObjectsManagment
{
	using BasePages;
	using SelleZo.Sequence.Design;
	using SelleZo.Sequence.Design.Security.AccessControl;

	public class BaseExternalObjectsPage : WorkflowPage
	{
		protected override bool IsAccessAllowed()
		{
			return this.HasDesignTimePermissions(this.Workflow, WorkflowDesignTimeAuthorizedActions.ManageAttachedObjects, WorkflowDesignTimeAuthorizedActions.View);
		}
	}
}
