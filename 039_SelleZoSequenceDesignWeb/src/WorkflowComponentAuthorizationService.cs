using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.Design.Web
{
	/// <summary>
	/// Provides security capabilities for designer components.
	/// </summary>
	public class WorkflowComponentAuthorizationService : ComponentAuthorizationService
	{
		/// <summary>
		/// Evaluates if the security context user is authorized to read the specified component.
		/// </summary>
		/// <param name="component">The component instance.</param>
		/// <param name="host">The host that the component instance belongs to.</param>
		/// <returns>True if authorized, otherwise false.</returns>
		public override bool CheckReadAccess(object component, ComponentDesignerHost host)
		{
			// A component that is not a WorkflowElement is passed on as null, and the design
			// service decides the result.
			return CheckAccess(component as WorkflowElement, host, WorkflowDesignTimeAuthorizedActions.View);
		}

		/// <summary>
		/// Evaluates if the security context user is authorized to write the specified component.
		/// </summary>
		/// <param name="component">The component instance.</param>
		/// <param name="host">The host that the component instance belongs to.</param>
		/// <returns>True if authorized, otherwise false.</returns>
		public override bool CheckWriteAccess(object component, ComponentDesignerHost host)
		{
			// Write access requires both Edit and View, checked together by the design service.
			return CheckAccess(component as WorkflowElement, host, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);
		}

		private bool CheckAccess(WorkflowElement workflowElement, ComponentDesignerHost host, params AuthorizedActionQualifiedName[] permissionActions)
		{
			// The design service is looked up on the host on every call, so a service replaced on
			// the host takes effect at once.
			var designService = host.GetService<IWorkflowDesignService>();
			return designService.CheckDesignTimePermissions(workflowElement, permissionActions);
		}
	}
}
