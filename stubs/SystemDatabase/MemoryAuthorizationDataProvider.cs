using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its permissions store, kept in memory: the workflow and activity permissions added
	/// through the authorization service. A user's access to a workflow is the highest its
	/// permissions give the user (by user id or to the entire organisation), none without one; to
	/// an instance, that of its workflow; to an activity, that of the activity's permissions, or
	/// of its workflow's when the activity has none. Listed by name (the class is internal, as
	/// the store contracts are): "SystemDatabase.MemoryAuthorizationDataProvider,
	/// SystemDatabase". A user's access to a table is the highest its table permissions give the user
	/// (by user id or to the entire organisation), none without one. A permission is also read and
	/// deleted by its id.
	/// </summary>
	internal sealed class MemoryAuthorizationDataProvider : IAuthorizationDataProvider, IAuthorizationDataProvider2
	{
		readonly List<Permission> workflowPermissions = new List<Permission>();
		readonly List<Permission> activityPermissions = new List<Permission>();
		readonly List<TablePermission> tablePermissions = new List<TablePermission>();

		static Exception NotServed() { return new NotSupportedException("The system database's stand-in: its permissions store does not serve this."); }

		public void Initialize(NameValueCollection config)
		{
		}

		static ActivityPermissionAccess Access(IEnumerable<Permission> permissions, Guid elementId, int userId)
		{
			return permissions.Where(p => p.WorkflowElementId == elementId && (p.UserId == userId || p.IsEntireOrganization))
				.Select(p => p.PermissionAccess).DefaultIfEmpty(ActivityPermissionAccess.None).Max();
		}

		static IWorkflowExecutionDataProvider Instances
		{
			get { return WorkflowRuntime.Engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>(); }
		}

		public ActivityPermissionAccess GetWorkflowPermission(int userId, Guid workflowId)
		{
			lock (workflowPermissions) return Access(workflowPermissions, workflowId, userId);
		}

		public ActivityPermissionAccess GetWorkflowInstancePermission(int userId, long workfkowInstanceId)
		{
			var instance = Instances.GetWorkflowInstance(workfkowInstanceId);
			return instance == null ? ActivityPermissionAccess.None : GetWorkflowPermission(userId, instance.WorkflowId);
		}

		public IList<Permission> GetWorkflowPermissions(Guid workflowId)
		{
			lock (workflowPermissions) return workflowPermissions.Where(p => p.WorkflowElementId == workflowId).ToList();
		}

		public bool WorkflowHasPermissions(Guid workflowId) { return GetWorkflowPermissions(workflowId).Count > 0; }

		public IDictionary<Guid, ActivityPermissionAccess> GetWorkflowsAndPermissions(int userId)
		{
			lock (workflowPermissions)
				return workflowPermissions.Select(p => p.WorkflowElementId).Distinct().ToDictionary(id => id, id => Access(workflowPermissions, id, userId));
		}

		public IDictionary<Guid, ActivityPermissionAccess> GetWorkflowSpacesAndPermissions(int userId) { throw NotServed(); }

		ActivityPermissionAccess ActivityAccess(int userId, Guid activityId, long workflowInstanceId)
		{
			lock (activityPermissions)
			{
				if (activityPermissions.Any(p => p.WorkflowElementId == activityId))
					return Access(activityPermissions, activityId, userId);
			}
			return GetWorkflowInstancePermission(userId, workflowInstanceId);
		}

		public ActivityPermissionAccess GetActivityPermission(int userId, Guid activityId, long workflowInstanceId)
		{
			return ActivityAccess(userId, activityId, workflowInstanceId);
		}

		public ActivityPermissionAccess GetActivityPermission(int userId, Guid activityId, long messageInstanceId, long workflowInstanceId)
		{
			return ActivityAccess(userId, activityId, workflowInstanceId);
		}

		public ActivityPermissionAccess GetActivityPermission(int userId, long activityInstanceId)
		{
			ActivityInstanceMetadata activity;
			WorkflowInstanceMetadata workflow;
			Instances.GetActivityInstance(activityInstanceId, out activity, out workflow);
			return activity == null ? ActivityPermissionAccess.None : ActivityAccess(userId, activity.ActivityId, activity.WorkflowInstanceId);
		}

		public ActivityPermissionAccess GetActivityPermission(int userId, long activityInstanceId, long messageInstanceId)
		{
			return GetActivityPermission(userId, activityInstanceId);
		}

		public IList<Permission> GetActivityPermissions(Guid activityId)
		{
			lock (activityPermissions) return activityPermissions.Where(p => p.WorkflowElementId == activityId).ToList();
		}

		public bool ActivityHasPermissions(Guid activityId) { return GetActivityPermissions(activityId).Count > 0; }

		public IList<Permission> GetGroupPermissions(int groupId)
		{
			lock (workflowPermissions) lock (activityPermissions)
				return workflowPermissions.Concat(activityPermissions).Where(p => p.OrgId == groupId).ToList();
		}

		public IDictionary<long, ActivityPermissionAccess> GetActivityInstancesPermissions(int userId, long workflowInstanceId)
		{
			return Instances.GetActivityInstances(workflowInstanceId)
				.ToDictionary(a => a.Id, a => ActivityAccess(userId, a.ActivityId, workflowInstanceId));
		}

		public void AddWorkflowPermission(Permission permission) { lock (workflowPermissions) workflowPermissions.Add(permission); }

		public void UpdateWorkflowPermission(Permission permission)
		{
			lock (workflowPermissions) { workflowPermissions.RemoveAll(p => p.Id == permission.Id); workflowPermissions.Add(permission); }
		}

		public void DeleteWorkflowPermission(Permission permission) { lock (workflowPermissions) workflowPermissions.RemoveAll(p => p.Id == permission.Id); }

		public void DeleteWorkflowPermissions(Guid workflowId) { lock (workflowPermissions) workflowPermissions.RemoveAll(p => p.WorkflowElementId == workflowId); }

		public void AddActivityPermission(Permission permission) { lock (activityPermissions) activityPermissions.Add(permission); }

		public void UpdateActivityPermission(Permission permission)
		{
			lock (activityPermissions) { activityPermissions.RemoveAll(p => p.Id == permission.Id); activityPermissions.Add(permission); }
		}

		public void DeleteActivityPermission(Permission permission) { lock (activityPermissions) activityPermissions.RemoveAll(p => p.Id == permission.Id); }

		public void DeleteActivityPermissions(Guid activityId) { lock (activityPermissions) activityPermissions.RemoveAll(p => p.WorkflowElementId == activityId); }

		public void InheritWorkflowPermissions(Guid activityId) { DeleteActivityPermissions(activityId); }

		public IList<TablePermission> GetTablePermissions(Guid tableId) { lock (tablePermissions) return tablePermissions.Where(p => p.TableGuid == tableId).ToList(); }
		public void AddTablePermission(TablePermission permission) { lock (tablePermissions) tablePermissions.Add(permission); }

		public void UpdateTablePermission(TablePermission permission)
		{
			lock (tablePermissions) { tablePermissions.RemoveAll(p => p.Id == permission.Id); tablePermissions.Add(permission); }
		}

		public void DeleteTablePermission(TablePermission permission) { lock (tablePermissions) tablePermissions.RemoveAll(p => p.Id == permission.Id); }

		public TablePermissionAccess GetTablePermission(int userId, Guid tableId)
		{
			lock (tablePermissions)
				return tablePermissions.Where(p => p.TableGuid == tableId && (p.UserId == userId || p.IsEntireOrganization))
					.Select(p => p.PermissionAccess).DefaultIfEmpty(TablePermissionAccess.None).Max();
		}

		public Permission GetWorkflowPermission(Guid permissionId) { lock (workflowPermissions) return workflowPermissions.FirstOrDefault(p => p.Id == permissionId); }
		public Permission GetActivityPermission(Guid permissionId) { lock (activityPermissions) return activityPermissions.FirstOrDefault(p => p.Id == permissionId); }
		public TablePermission GetTablePermission(Guid permissionId) { lock (tablePermissions) return tablePermissions.FirstOrDefault(p => p.Id == permissionId); }
		public void DeleteWorkflowPermission(Guid permissionId) { lock (workflowPermissions) workflowPermissions.RemoveAll(p => p.Id == permissionId); }
		public void DeleteActivityPermission(Guid permissionId) { lock (activityPermissions) activityPermissions.RemoveAll(p => p.Id == permissionId); }
		public void DeleteTablePermission(Guid permissionId) { lock (tablePermissions) tablePermissions.RemoveAll(p => p.Id == permissionId); }
	}
}
