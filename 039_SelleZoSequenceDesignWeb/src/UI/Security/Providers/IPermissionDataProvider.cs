using System;
using System.Collections.Generic;

using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Security.Providers
{
	/// <summary>
	/// Proiavides the base interface for permission data providers.
	/// </summary>
	interface IPermissionDataProvider
	{
		/// <summary>
		/// Returns the permissions for the specified workflow element.
		/// </summary>
		/// <param name="workflowelementId">The <see cref="Guid"/> of the workflow element to get the
		/// permissions for.</param>
		/// <returns>The permissions for the specified workflow element.</returns>
		IList<Permission> GetWorkflowElementPermissions(Guid workflowelementId);

		/// <summary>
		/// Adds the specified permission for a workflow element.
		/// </summary>
		/// <param name="permission">The <see cref="Permission"/> to add.</param>
		void AddWorkflowElementPermission(Permission permission);

		/// <summary>
		/// Updates the specified permission for a workflow element.
		/// </summary>
		/// <param name="permission">The <see cref="Permission"/> to update.</param>
		void UpdateWorkflowElementPermission(Permission permission);

		/// <summary>
		/// Deleted the specified permission for a workflow element.
		/// </summary>
		/// <param name="permission">The <see cref="Permission"/> to delete.</param>
		void DeleteWorkflowElementPermission(Permission permission);

		/// <summary>
		/// Deletes all permissions for the specified workflow element.
		/// </summary>
		/// <param name="workflowelementId"></param>
		void DeleteWorkflowElementPermissions(Guid workflowelementId);

		/// <summary>
		/// Gets the permissions for the specified workflow element permission id.
		/// </summary>
		/// <param name="permissionId">Permission id for which to retrieve the permissions.</param>
		/// <returns>Permissions for the specified workflow element permission id.</returns>
		Permission GetWorklfowElementPermission(Guid permissionId);

        /// <summary>
        /// Deletes the workflow element permission with the specified id.
        /// </summary>
        /// <param name="permissionId">Id of the permission to delete.</param>
        void DeleteWorkflowElementPermission(Guid permissionId);
    }
}
