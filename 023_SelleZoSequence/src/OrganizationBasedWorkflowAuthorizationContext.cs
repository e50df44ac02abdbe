/*
 * Decides what a user may do on a workflow instance and its activity instances under
 * organization-based authorization, by asking the engine's IAuthorizationService for permission
 * levels and caching the answers. The instance-wide level is fetched on the first read of
 * PermissionAccess and then narrowed by delegation rights and by the instance's status. The Can*
 * properties and the action checks are all derived from that level. Per-activity levels come from
 * one bulk query per instance when its activity instances are loaded, or from one query per
 * activity otherwise. The bulk cache is dropped or trimmed as the activity collection changes.
 */
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents organization based authorization context of a workflow participation.
    /// </summary>
    internal sealed class OrganizationBasedWorkflowAuthorizationContext : WorkflowAuthorizationContext
    {
        /// <summary>
        /// Set once the instance-wide level has been fetched, so later reads of PermissionAccess
        /// reuse permissionAccess instead of calling the service again; nothing here clears it.
        /// </summary>
        private bool permissionAccessInitialized;
        /// <summary>
        /// Bulk per-activity levels keyed by activity instance Id. It is null until
        /// EnsureActivityPermissions fills it, and it is set back to null whenever an activity
        /// instance is added.
        /// </summary>
        private IDictionary<long, ActivityPermissionAccess> activityPermissions;
        /// <summary>
        /// Levels fetched one activity at a time while the activity collection was not loaded.
        /// Entries are never removed, and they are checked before activityPermissions.
        /// </summary>
        private IDictionary<long, ActivityPermissionAccess> preloadedActivityPermissions;
        private ActivityPermissionAccess permissionAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationBasedWorkflowAuthorizationContext"/> class with the specified parameters.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance to get the context for.</param>
        /// <param name="userId">The ID of the user for whom to get the context.</param>
        internal OrganizationBasedWorkflowAuthorizationContext(WorkflowInstance workflowInstance, int userId)
            : base(workflowInstance, userId)
        {
            // The subscription keeps activityPermissions in step with the instance's activity
            // collection; see OnActivityInstancesCollectionChanged.
            workflowInstance.ActivityInstances.CollectionChanged += OnActivityInstancesCollectionChanged;
            preloadedActivityPermissions = new Dictionary<long, ActivityPermissionAccess>();
        }

        /// <summary>
        /// The order of checks matters. The bypass and delegation checks run before the service
        /// call, so no query is made when they decide the result. The status and delegation caps
        /// are applied on every read, not only when the level is first fetched. The caps compare
        /// enum values, so they rely on None and Read sorting below the higher levels. Example: a
        /// stored FullControl on a Completed instance reads as Read.
        /// </summary>
        public override ActivityPermissionAccess PermissionAccess
        {
            get
            {
                if (!IsCheckPermissionRequired())
                {
                    return ActivityPermissionAccess.FullControl;
                }

                // A delegate with no delegation rights gets None before any permission lookup is
                // made.
                if (InDelegation && DelegationRights == Security.DelegationRights.None)
                {
                    return ActivityPermissionAccess.None;
                }

                if (!permissionAccessInitialized)
                {
                    permissionAccess = GetWorkflowInstancePermissionAccess(WorkflowInstance.Engine, WorkflowInstance, UserId);
                    permissionAccessInitialized = true;
                }

                // Finished instances, Completed or Aborted, are capped at Read. Levels at or below
                // Read pass through unchanged.
                if (permissionAccess > ActivityPermissionAccess.Read && 
                    (WorkflowInstance.Status == WorkflowInstanceStatus.Completed ||
                     WorkflowInstance.Status == WorkflowInstanceStatus.Aborted))
                {
                    return ActivityPermissionAccess.Read;
                }

                // A delegation that only allows viewing the process and activity also caps the
                // level at Read.
                if (permissionAccess > ActivityPermissionAccess.Read &&
                    InDelegation &&
                     DelegationRights == Security.DelegationRights.ViewProcessAndActivity)
                {
                    return ActivityPermissionAccess.Read;
                }

                return permissionAccess;
            }
        }

        /// <summary>
        /// Delete, abort and rollback each need FullControl. Any lower level denies them, including
        /// the Read cap on finished or view-only delegated instances.
        /// </summary>
        public override bool CanDelete
        {
            get { return PermissionAccess == ActivityPermissionAccess.FullControl; }
        }

        public override bool CanAbort
        {
            get { return PermissionAccess == ActivityPermissionAccess.FullControl; }
        }

        public override bool CanRollback
        {
            get { return PermissionAccess == ActivityPermissionAccess.FullControl; }
        }

        public override WorkflowSpaceAuthorizationMode AuthorizationMode
        {
            get { return WorkflowSpaceAuthorizationMode.OrganizationBased; }
        }

        /// <summary>
        /// Checks workflow instance access for the specified action.
        /// </summary>
        /// <param name="actionQualifiedName">The qualified name of action type to check.</param>
        /// <returns>If the access is authorized, return true; otherwise return false.</returns>
        public override bool CheckAccess(AuthorizedActionQualifiedName actionQualifiedName)
        {
            if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.ViewInstance)
            {
                return PermissionAccess != ActivityPermissionAccess.None;
            }

            if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.ExecuteInstance)
            {
                return PermissionAccess > ActivityPermissionAccess.None;
            }

            if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.DeleteInstance)
            {
                return CanDelete;
            }

            if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.AbortInstance)
            {
                return CanAbort;
            }

            if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.RollbackInstance)
            {
                return CanRollback;
            }

            // Adding questions or comments needs only a level other than None, the same test used
            // for viewing.
            if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.AddQuestions ||
                actionQualifiedName == WorkflowRuntimeAuthorizedActions.AddComments)
            {
                return PermissionAccess != ActivityPermissionAccess.None;
            }

            // Actions not matched above fall through to true, so this overload does not restrict
            // them.
            return true;
        }

        /// <summary>
        /// Only the three recipient actions can be granted per activity, and only with a level
        /// above Read on that activity instance. Every other action returns false from this
        /// overload.
        /// </summary>
        public override bool CheckAccess(AuthorizedActionQualifiedName actionQualifiedName, ActivityInstance activityInstance)
        {
            if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.ReassignRecipient ||
                actionQualifiedName == WorkflowRuntimeAuthorizedActions.RemoveRecipient ||
                actionQualifiedName == WorkflowRuntimeAuthorizedActions.AddRecipient)
            {
                if (GetActivityPermissionAccess(activityInstance) > ActivityPermissionAccess.Read)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks workflow instance access for the specified action and throws an exception if it is unauthorized.
        /// </summary>
        /// <param name="actionQualifiedName">The qualified name of action to check.</param>
        /// <exception cref="UnauthorizedAccessException">The access is not authorized.</exception>
        public override void VerifyAccess(AuthorizedActionQualifiedName actionQualifiedName)
        {
            // Uses the one-argument check, so per-activity rules play no part here. A denial
            // throws the exception built by ThrowUtil instead of returning false.
            if (!CheckAccess(actionQualifiedName))
            {
                throw Utility.ThrowUtil.WorkflowInstanceUnauthorizedAccess(WorkflowInstance, actionQualifiedName, UserId);
            }
        }

        /// <summary>
        /// Gets the permission access of the specified activity instance. Used for context performance syncronization.
        /// </summary>
        /// <param name="activityInstance">The activity instance to get the access for.</param>
        /// <returns>A value of the <see cref="ActivityPermissionAccess"/> enumeration specifying the requested permissions.</returns>
        internal override ActivityPermissionAccess GetNativeActivityPermissionAccess(ActivityInstance activityInstance)
        {
            // Starts at FullControl, so an activity that is not an ISecurableItem, or a context
            // where checking is not required, is fully allowed.
            ActivityPermissionAccess result = ActivityPermissionAccess.FullControl;
            if (activityInstance.Activity is ISecurableItem && IsCheckPermissionRequired())
            {
                if (InDelegation && DelegationRights == Security.DelegationRights.None)
                {
                    return ActivityPermissionAccess.None;
                }

                // Lookup order: single preloaded results first. Then the bulk map if the
                // collection is loaded, otherwise a single service call whose result is stored in
                // preloadedActivityPermissions.
                if (!preloadedActivityPermissions.TryGetValue(activityInstance.Id, out result))
                {
                    if (WorkflowInstance.ActivityInstances.IsLoaded)
                    {
                        EnsureActivityPermissions();
                        // If the bulk map has no entry for this Id, TryGetValue leaves result at
                        // the enum's default value.
                        activityPermissions.TryGetValue(activityInstance.Id, out result);
                    }
                    else
                    {
                        result = WorkflowInstance.Engine.GetServiceWithCheck<IAuthorizationService>().GetActivityPermission(UserId, activityInstance.Id);
                        // Add cannot meet an existing key here, because TryGetValue has just
                        // missed for this Id.
                        preloadedActivityPermissions.Add(activityInstance.Id, result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Starting a workflow needs a workflow-level permission above Read. This static check is
        /// made fresh on every call and is not cached.
        /// </summary>
        internal static bool CanStartImplementation(IWorkflowEngine engine, Workflow workflow, int userId)
        {
            return GetWorkflowPermissionAccess(engine, workflow, userId) > ActivityPermissionAccess.Read;
        }

        private void OnActivityInstancesCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // An added activity instance drops the whole bulk map, so the next lookup fetches it
            // again with the new Id included.
            if (e.Action == CollectionChangeAction.Add)
            {
                activityPermissions = null;
                return;
            }

            // A removed activity instance only loses its own entry. Nothing happens if the map has
            // not been built yet.
            if (e.Action == CollectionChangeAction.Remove && activityPermissions != null)
            {
                activityPermissions.Remove(((ActivityInstance)e.Element).Id);
            }
        }

        private void EnsureActivityPermissions()
        {
            if (activityPermissions == null)
            {
                // One service call returns the levels for every activity instance of this workflow
                // instance.
                activityPermissions = WorkflowInstance.Engine.GetServiceWithCheck<IAuthorizationService>().GetActivityInstancesPermissions(UserId, WorkflowInstance.Id);
            }
        }

        private static ActivityPermissionAccess GetWorkflowPermissionAccess(IWorkflowEngine engine, Workflow workflow, int userId)
        {
            return engine.GetServiceWithCheck<IAuthorizationService>().GetWorkflowPermission(userId, workflow.Id);
        }

        private static ActivityPermissionAccess GetWorkflowInstancePermissionAccess(IWorkflowEngine engine, WorkflowInstance workflowInstance, int userId)
        {
            return engine.GetServiceWithCheck<IAuthorizationService>().GetWorkflowInstancePermission(userId, workflowInstance.Id);
        }
    }
}
