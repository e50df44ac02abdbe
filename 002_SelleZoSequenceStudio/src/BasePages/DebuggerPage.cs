/*
 * Guards debugger pages: access needs design-time view rights on the workflow and runtime view
 * rights on the instance, both supplied by the subclass through the abstract properties.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using SelleZo.Sequence.Design.Security.AccessControl;
	using SelleZo.Sequence.Design.Web.UI.Administration;
	using SelleZo.Sequence.Security.AccessControl;

	public abstract class DebuggerPage : AdministrationSecuredPage
	{
		protected abstract Workflow Workflow { get; }
		protected abstract WorkflowInstance WorkflowInstance { get; }

		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to open the debugger.";
		}

		protected override bool IsAccessAllowed()
		{
			// The design-time check runs first; the runtime check, and its instance read, happen
			// only when it passes.
			return HasDesignTimeViewPermission()
					&& HasRuntimeViewPermission();
		}

		protected bool HasDesignTimeViewPermission()
		{
			return this.DesignService.CheckDesignTimePermissions(
				this.Workflow,
				WorkflowDesignTimeAuthorizedActions.View);
		}

		protected bool HasRuntimeViewPermission()
		{
			var workflowInstance = WorkflowInstance;
			// A null instance denies access, and CheckAccess is never reached.
			if (workflowInstance == null) return false;
			return workflowInstance.AuthorizationContext.CheckAccess(WorkflowRuntimeAuthorizedActions.ViewInstance);
		}
	}
}
