/*
 * Precondition checks for deployment operations. Each method returns normally when its rule holds
 * and otherwise throws an exception built by DeploymentThrowUtil, so callers run them before doing
 * the work and let the exception stop the operation.
 */
using System;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Deployment.Utility
{
    internal static class DeploymentGuard
    {
        /// <summary>
        /// Passes only when a user is signed in and is an administrator or a developer; with no
        /// user, the message is formatted with an empty display name.
        /// </summary>
        internal static void HasDeploymentPermissions()
        {
            AuthenticatedUser authUser = SecurityManager.CurrentAuthenticatedUser;
            if (authUser == null || (!authUser.IsAdministrator && !authUser.IsDeveloper))
            {
                throw DeploymentThrowUtil.PermissionDenied(string.Format(Rs.ExUserHasNoPermission,
                                                                         authUser != null ? authUser.CurrentUserInfo.DisplayName : string.Empty));
            }
        }

        /// <summary>
        /// Sizes up to and including 2097152 pass, so 2097152 is accepted and 2097153 throws.
        /// </summary>
        internal static void MaximumPackageFileSize(long size)
        {
            if (size > 2097152L)
            {
                throw DeploymentThrowUtil.LargePackageFile(Rs.ExDeploymentPackageMaxSize);
            }
        }

        internal static void GuidNotEmpty(System.Guid guid)
        {
            if (guid == Guid.Empty)
            {
                throw DeploymentThrowUtil.GuidEmptyException("The Guid passed cannot be empty.");
            }
        }

        /// <summary>
        /// Import fails over an existing workflow, ImportAsDuplicatedWorkflow needs the workflow
        /// space to exist, and RestoreFrom needs the workflow to exist; any other import type
        /// passes unchecked.
        /// </summary>
        internal static void ImportTypeAllowed(ImportType importType, bool workflowExists, bool workflowSpaceExists)
        {
            if (importType == ImportType.Import & workflowExists)
            {
                throw DeploymentThrowUtil.WorkflowExists("Cannot import a workflow over an existing workflow");
            }
            if (importType == ImportType.ImportAsDuplicatedWorkflow && !workflowSpaceExists)
            {
                throw DeploymentThrowUtil.WorkflowSpaceDoesNotExists("Cannot import a workflow as a new version, the workflow space does not exist");
            }
            if (importType == ImportType.RestoreFrom && !workflowExists)
            {
                throw DeploymentThrowUtil.WorkflowDoesNotExists("Cannot restore a workflow, a workflow with the same id does not exist");
            }
        }
    }
}
