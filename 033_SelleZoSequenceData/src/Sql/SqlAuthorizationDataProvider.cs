/*
 * Reads and writes permission records for workflows, workflow spaces, activities, activity
 * instances and tables by running one stored procedure per call through the inherited Provider.
 * Every command comes from the private CreateCommandByCommandType helper, which applies the
 * configured command timeout. Single-access lookups return one scalar and map a database NULL to
 * the None access level. List, single-record and dictionary lookups read rows into Permission,
 * TablePermission or id-to-access maps. Deleting a single permission object does not remove a row:
 * the object's access is set to None and it is resent through the update path, which calls the
 * same procedure as the add path. Permission ids can also be removed directly through the internal
 * by-id deletes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Data.Sql;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// The class declares no fields, so each override builds a fresh command and keeps no state
	/// between calls beyond what the inherited Provider holds.
	/// </summary>
	internal sealed class SqlAuthorizationDataProvider : AuthorizationDataProvider
	{
		/// <summary>
		/// Resolves one user's effective access to a workflow definition as a single scalar from
		/// the stored procedure.
		/// </summary>
		public override ActivityPermissionAccess GetWorkflowPermission(Int32 userId, Guid workflowId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetWorkflowPermission");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			comm.AddInParameter("@workflowId", DbType.Guid, workflowId);

			object oRes = Provider.ExecuteScalar(comm);

			// A database NULL from the procedure is reported as None, so callers get a value they
			// can compare instead of having to handle DBNull.
			if (DBNull.Value.Equals(oRes))
				return ActivityPermissionAccess.None;

			// This is an unboxing cast, so the scalar must arrive boxed as the enum's underlying
			// integral type; any other numeric type makes the cast throw InvalidCastException.
			return (ActivityPermissionAccess)oRes;
		}

		/// <summary>
		/// Same NULL-to-None pattern as the workflow lookup, but scoped to one running workflow
		/// instance identified by a 64-bit id.
		/// </summary>
		public override ActivityPermissionAccess GetWorkflowInstancePermission(Int32 userId, Int64 workfkowInstanceId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetWorkflowInstancePermission");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			comm.AddInParameter("@workflowInstanceId", DbType.Int64, workfkowInstanceId);

			object oRes = Provider.ExecuteScalar(comm);

			if (DBNull.Value.Equals(oRes))
				return ActivityPermissionAccess.None;

			return (ActivityPermissionAccess)oRes;
		}

		/// <summary>
		/// Returns every permission row attached to a workflow, not just one user's, so it suits
		/// editing screens rather than access checks; an unmatched id yields an empty list, not
		/// null.
		/// </summary>
		public override IList<Permission> GetWorkflowPermissions(Guid workflowId)
		{
			List<Permission> list = new List<Permission>();
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetWorkflowPermissions");
			comm.AddInParameter("@workflowId", DbType.Guid, workflowId);
			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				while (reader.Read())
				{
					// The thirteen columns map positionally onto the Permission constructor, so
					// their order here must match its parameter order. fldUserId and fldOrgId are
					// read as nullable, which lets a row name a user, an organisation, or neither.
					Permission perm = new Permission(
						reader.Get<Guid>	("fldGuid"),
						reader.Get<Guid>	("fldItemId"),
						reader.Get<Int32?>	("fldUserId"),
						reader.Get<String>	("fldUserDisplayName"),
						reader.Get<Int32?>	("fldOrgId"),
						reader.Get<String>	("fldOrgName"),
						reader.Get<String>	("fldOrgPath"),
						reader.Get<ActivityPermissionAccess>("fldPermCode"),
						reader.Get<Guid>	("fldTAct"),
						reader.Get<ProcessRole>("fldTActRole"),
						reader.Get<Boolean>	("fldEntireOrg"),
						reader.Get<CascadeType>("fldCascadeType"),
						reader.Get<Boolean>	("fldPublicMode")
					);
					list.Add(perm);
				}
			}
			return list;
		}


		/// <summary>
		/// Convert.ToBoolean treats any nonzero numeric scalar as true and a null reference as
		/// false.
		/// </summary>
		public override bool WorkflowHasPermissions(Guid workflowId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_WorkflowHasPermissions");
			comm.AddInParameter("@workflowId", DbType.Guid, workflowId);
			return Convert.ToBoolean(Provider.ExecuteScalar(comm));
		}

		/// <summary>
		/// Builds a map from workflow id to this user's access level, one entry per row returned.
		/// </summary>
		public override IDictionary<Guid, ActivityPermissionAccess> GetWorkflowsAndPermissions(Int32 userId)
		{
			Dictionary<Guid, ActivityPermissionAccess> dict = new Dictionary<Guid, ActivityPermissionAccess>();
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetWorkflowsAndPermissions");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				while (reader.Read())
				{
					// Dictionary.Add throws ArgumentException on a repeated key, so the procedure
					// must return each workflow at most once.
					dict.Add(reader.Get<Guid>("fldGuid"), reader.Get<ActivityPermissionAccess>("fldPermCode"));
				}
			}
			return dict;
		}

		/// <summary>
		/// Same shape as the workflow map, but keyed by fldSpaceGuid; a duplicate space id in the
		/// result set would throw in the same way.
		/// </summary>
		public override IDictionary<Guid, ActivityPermissionAccess> GetWorkflowSpacesAndPermissions(Int32 userId)
		{
			Dictionary<Guid, ActivityPermissionAccess> dict = new Dictionary<Guid, ActivityPermissionAccess>();
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetWorkflowSpacesAndPermissions");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				while (reader.Read())
				{
					dict.Add(reader.Get<Guid>("fldSpaceGuid"), reader.Get<ActivityPermissionAccess>("fldPermCode"));
				}
			}
			return dict;
		}

		/// <summary>
		/// Convenience overload that passes 0 as the message instance id, so the activity check
		/// runs with no message scope.
		/// </summary>
		public override ActivityPermissionAccess GetActivityPermission(Int32 userId, Guid activityId, Int64 workflowInstanceId)
		{
			return GetActivityPermission(userId, activityId, 0, workflowInstanceId);
		}
	
		/// <summary>
		/// The full activity check sends the activity definition id together with the message and
		/// workflow instance ids; a NULL result again becomes None.
		/// </summary>
		public override ActivityPermissionAccess GetActivityPermission(Int32 userId, Guid activityId, Int64 messageInstanceId, Int64 workflowInstanceId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetActivityPermission");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			comm.AddInParameter("@activityId", DbType.Guid, activityId);
			comm.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);
			comm.AddInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId);

			object oRes = Provider.ExecuteScalar(comm);

			if (DBNull.Value.Equals(oRes))
				return ActivityPermissionAccess.None;

			return (ActivityPermissionAccess)oRes;
		}

		/// <summary>
		/// Instance-based check with no message scope: it forwards 0 as messageInstanceId to the
		/// three-argument overload.
		/// </summary>
		public override ActivityPermissionAccess GetActivityPermission(Int32 userId, Int64 activityInstanceId)
		{
			return GetActivityPermission(userId, activityInstanceId, 0);
		}

		/// <summary>
		/// Works from an activity instance id rather than an activity definition plus workflow
		/// instance, so it calls a different procedure from the Guid-based overloads.
		/// </summary>
		public override ActivityPermissionAccess GetActivityPermission(Int32 userId, Int64 activityInstanceId, Int64 messageInstanceId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetActivityInstancePermission");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			comm.AddInParameter("@activityInstanceId", DbType.Int64, activityInstanceId);
			comm.AddInParameter("@messageInstanceId", DbType.Int64, messageInstanceId);

			object oRes = Provider.ExecuteScalar(comm);

			if (DBNull.Value.Equals(oRes))
				return ActivityPermissionAccess.None;

			return (ActivityPermissionAccess)oRes;
		}

		/// <summary>
		/// Lists every permission row on one activity definition, using the same thirteen-column
		/// mapping as the workflow list.
		/// </summary>
		public override IList<Permission> GetActivityPermissions(Guid activityId)
		{
			List<Permission> list = new List<Permission>();
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetActivityPermissions");
			comm.AddInParameter("@activityId", DbType.Guid, activityId);
			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				while (reader.Read())
				{
					Permission perm = new Permission(
						reader.Get<Guid>	("fldGuid"),
						reader.Get<Guid>	("fldItemId"),
						reader.Get<Int32?>	("fldUserId"),
						reader.Get<String>	("fldUserDisplayName"),
						reader.Get<Int32?>	("fldOrgId"),
						reader.Get<String>	("fldOrgName"),
						reader.Get<String>	("fldOrgPath"),
						reader.Get<ActivityPermissionAccess>("fldPermCode"),
						reader.Get<Guid>	("fldTAct"),
						reader.Get<ProcessRole>("fldTActRole"),
						reader.Get<Boolean>	("fldEntireOrg"),
						reader.Get<CascadeType>("fldCascadeType"),
						reader.Get<Boolean>	("fldPublicMode")
					);
					list.Add(perm);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns false for a null scalar, following the same Convert.ToBoolean rule as
		/// WorkflowHasPermissions.
		/// </summary>
		public override bool ActivityHasPermissions(Guid activityId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_ActivityHasPermissions");
			comm.AddInParameter("@activityId", DbType.Guid, activityId);
			return Convert.ToBoolean(Provider.ExecuteScalar(comm));
		}

		/// <summary>
		/// Lists the permissions granted to one group.
		/// </summary>
		public override IList<Permission> GetGroupPermissions(Int32 groupId)
		{
			List<Permission> list = new List<Permission>();
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetGroupPermissions");
			// The group id is sent under the parameter name @OrgId, so groups and organisations
			// share one id space on the procedure side.
			comm.AddInParameter("@OrgId", DbType.Int32, groupId);
			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				while (reader.Read())
				{
					Permission perm = new Permission(
						reader.Get<Guid>	("fldGuid"),
						reader.Get<Guid>	("fldItemId"),
						reader.Get<Int32?>	("fldUserId"),
						reader.Get<String>	("fldUserDisplayName"),
						reader.Get<Int32?>	("fldOrgId"),
						reader.Get<String>	("fldOrgName"),
						reader.Get<String>	("fldOrgPath"),
						reader.Get<ActivityPermissionAccess>("fldPermCode"),
						reader.Get<Guid>	("fldTAct"),
						reader.Get<ProcessRole>("fldTActRole"),
						reader.Get<Boolean>	("fldEntireOrg"),
						reader.Get<CascadeType>("fldCascadeType"),
						reader.Get<Boolean>	("fldPublicMode")
					);
					list.Add(perm);
				}
			}
			return list;
		}

		/// <summary>
		/// Maps each activity instance in one workflow instance to this user's access level.
		/// </summary>
		public override IDictionary<Int64, ActivityPermissionAccess> GetActivityInstancesPermissions(Int32 userId, Int64 workflowInstanceId)
		{
			// The reader is declared outside the try block so that the finally clause can reach
			// it.
			IDataReader reader = null;
			Dictionary<Int64, ActivityPermissionAccess> dict = new Dictionary<Int64, ActivityPermissionAccess>();
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetActivityInstancesPermissions");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			comm.AddInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId);
			try
			{
				reader = Provider.ExecuteReader(comm);
				while (reader.Read())
				{
					dict.Add(reader.Get<Int64>("fldId"), reader.Get<ActivityPermissionAccess>("fldPermCode"));
				}
			}
			finally
			{
				// The null check covers the case where ExecuteReader throws before the assignment,
				// leaving nothing to close.
				if (reader != null)
					reader.Close();
			}
			return dict;
		}

		/// <summary>
		/// Unlike the activity and table adds, this path has no None guard, so a permission with
		/// None access is still sent to the procedure.
		/// </summary>
		public override void AddWorkflowPermission(Permission permission)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_AddWorkflowPermission");
			comm.AddInParameter("@itemId"		,DbType.Guid				,permission.WorkflowElementId);
			comm.AddInParameter("@orgId"		,DbType.Int32				,permission.OrgId);
			comm.AddInParameter("@userId"		,DbType.Int32				,permission.UserId);
			comm.AddInParameter("@permCode"		,DbType.Int32				,permission.PermissionAccess);
			comm.AddInParameter("@activityId"	,DbType.Guid				,permission.RoleActivityId);
			comm.AddInParameter("@processRole"	,DbType.Int32				,permission.ProcessRole);
			comm.AddInParameter("@publicMode"	,DbType.Boolean				,permission.PublicMode);
			comm.AddInParameter("@entireOrg"	,DbType.Boolean				,permission.IsEntireOrganization);
			comm.AddInParameter("@cascadeType"	,DbType.Int32				,permission.CascadeType);
			// EntireWorkflow is sent as @withTriggers. This parameter is the only one that the
			// activity and table procedures do not receive.
			comm.AddInParameter("@withTriggers"	,DbType.Boolean				,permission.EntireWorkflow);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Sends the same procedure and the same ten parameters as AddWorkflowPermission, so add
		/// and update act identically on the database side.
		/// </summary>
		public override  void UpdateWorkflowPermission(Permission permission)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_AddWorkflowPermission");
			comm.AddInParameter("@itemId"		,DbType.Guid				,permission.WorkflowElementId);
			comm.AddInParameter("@orgId"		,DbType.Int32				,permission.OrgId);
			comm.AddInParameter("@userId"		,DbType.Int32				,permission.UserId);
			comm.AddInParameter("@permCode"		,DbType.Int32				,permission.PermissionAccess);
			comm.AddInParameter("@activityId"	,DbType.Guid				,permission.RoleActivityId);
			comm.AddInParameter("@processRole"	,DbType.Int32				,permission.ProcessRole);
			comm.AddInParameter("@publicMode"	,DbType.Boolean				,permission.PublicMode);
			comm.AddInParameter("@entireOrg"	,DbType.Boolean				,permission.IsEntireOrganization);
			comm.AddInParameter("@cascadeType"	,DbType.Int32				,permission.CascadeType);
			comm.AddInParameter("@withTriggers"	,DbType.Boolean				,permission.EntireWorkflow);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Changes the caller's own Permission object: after this call its PermissionAccess reads
		/// None, even though the record is resent rather than deleted.
		/// </summary>
		public override void DeleteWorkflowPermission(Permission permission)
		{
			permission.PermissionAccess = ActivityPermissionAccess.None;
			UpdateWorkflowPermission(permission);
		}

		/// <summary>
		/// A permission with None access is dropped silently, with no call to the database and no
		/// exception.
		/// </summary>
		public override  void AddActivityPermission(Permission permission)
		{
			if (permission.PermissionAccess == ActivityPermissionAccess.None)
				return;

			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_AddActivityPermission");
			comm.AddInParameter("@itemId"		,DbType.Guid				,permission.WorkflowElementId);
			comm.AddInParameter("@orgId"		,DbType.Int32				,permission.OrgId);
			comm.AddInParameter("@userId"		,DbType.Int32				,permission.UserId);
			comm.AddInParameter("@permCode"		,DbType.Int32				,permission.PermissionAccess);
			comm.AddInParameter("@activityId"	,DbType.Guid				,permission.RoleActivityId);
			comm.AddInParameter("@processRole"	,DbType.Int32				,permission.ProcessRole);
			comm.AddInParameter("@publicMode"	,DbType.Boolean				,permission.PublicMode);
			comm.AddInParameter("@entireOrg"	,DbType.Boolean				,permission.IsEntireOrganization);
			comm.AddInParameter("@cascadeType"	,DbType.Int32				,permission.CascadeType);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Update has no None guard. It calls the add procedure directly, so a None access level
		/// still reaches the database here.
		/// </summary>
		public override  void UpdateActivityPermission(Permission permission)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_AddActivityPermission");
			comm.AddInParameter("@itemId"		,DbType.Guid				,permission.WorkflowElementId);
			comm.AddInParameter("@orgId"		,DbType.Int32				,permission.OrgId);
			comm.AddInParameter("@userId"		,DbType.Int32				,permission.UserId);
			comm.AddInParameter("@permCode"		,DbType.Int32				,permission.PermissionAccess);
			comm.AddInParameter("@activityId"	,DbType.Guid				,permission.RoleActivityId);
			comm.AddInParameter("@processRole"	,DbType.Int32				,permission.ProcessRole);
			comm.AddInParameter("@publicMode"	,DbType.Boolean				,permission.PublicMode);
			comm.AddInParameter("@entireOrg"	,DbType.Boolean				,permission.IsEntireOrganization);
			comm.AddInParameter("@cascadeType"	,DbType.Int32				,permission.CascadeType);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Deletion must go through Update rather than Add, because Add would return early on None
		/// and the change would never be sent.
		/// </summary>
		public override void DeleteActivityPermission(Permission permission)
		{
			permission.PermissionAccess = ActivityPermissionAccess.None;
			UpdateActivityPermission(permission);
		}

		/// <summary>
		/// Same row shape as Permission, but the access column is read as TablePermissionAccess and
		/// a TablePermission is built instead.
		/// </summary>
		public override IList<TablePermission> GetTablePermissions(Guid tableId)
		{
			List<TablePermission> list = new List<TablePermission>();
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetTablePermissions");
			comm.AddInParameter("@tableId", DbType.Guid, tableId);
			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				while (reader.Read())
				{
					TablePermission perm = new TablePermission(
						reader.Get<Guid>	("fldGuid"),
						reader.Get<Guid>	("fldItemId"),
						reader.Get<Int32?>	("fldUserId"),
						reader.Get<String>	("fldUserDisplayName"),
						reader.Get<Int32?>	("fldOrgId"),
						reader.Get<String>	("fldOrgName"),
						reader.Get<String>	("fldOrgPath"),
						reader.Get<TablePermissionAccess>("fldPermCode"),
						reader.Get<Guid>	("fldTAct"),
						reader.Get<ProcessRole>("fldTActRole"),
						reader.Get<Boolean>	("fldEntireOrg"),
						reader.Get<CascadeType>("fldCascadeType"),
						reader.Get<Boolean>	("fldPublicMode")
					);
					list.Add(perm);
				}
			}
			return list;
		}

		/// <summary>
		/// Same silent skip on None as the activity add, applied to the table access enum.
		/// </summary>
		public override void AddTablePermission(TablePermission permission)
		{
			if (permission.PermissionAccess == TablePermissionAccess.None)
				return;

			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_AddTablePermission");
			// The table is identified by TableGuid, but it is sent as the shared @itemId parameter
			// used by the workflow and activity procedures.
			comm.AddInParameter("@itemId",		DbType.Guid,				permission.TableGuid);
			comm.AddInParameter("@orgId",		DbType.Int32,				permission.OrgId);
			comm.AddInParameter("@userId",		DbType.Int32,				permission.UserId);
			comm.AddInParameter("@permCode",	DbType.Int32,				permission.PermissionAccess);
			comm.AddInParameter("@activityId",	DbType.Guid,				permission.RoleActivityId);
			comm.AddInParameter("@processRole",	DbType.Int32,				permission.ProcessRole);
			comm.AddInParameter("@publicMode",	DbType.Boolean,				permission.PublicMode);
			comm.AddInParameter("@entireOrg",	DbType.Boolean,				permission.IsEntireOrganization);
			comm.AddInParameter("@cascadeType",	DbType.Int32,				permission.CascadeType);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Calls the add procedure without the None check, which lets DeleteTablePermission push a
		/// None level through.
		/// </summary>
		public override void UpdateTablePermission(TablePermission permission)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_AddTablePermission");
			comm.AddInParameter("@itemId",		DbType.Guid,				permission.TableGuid);
			comm.AddInParameter("@orgId",		DbType.Int32,				permission.OrgId);
			comm.AddInParameter("@userId",		DbType.Int32,				permission.UserId);
			comm.AddInParameter("@permCode",	DbType.Int32,				permission.PermissionAccess);
			comm.AddInParameter("@activityId",	DbType.Guid,				permission.RoleActivityId);
			comm.AddInParameter("@processRole",	DbType.Int32,				permission.ProcessRole);
			comm.AddInParameter("@publicMode",	DbType.Boolean,				permission.PublicMode);
			comm.AddInParameter("@entireOrg",	DbType.Boolean,				permission.IsEntireOrganization);
			comm.AddInParameter("@cascadeType",	DbType.Int32,				permission.CascadeType);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Resets the caller's TablePermission to None and resends it through the update path, for
		/// the same reason as the activity delete.
		/// </summary>
		public override void DeleteTablePermission(TablePermission permission)
		{
			permission.PermissionAccess = TablePermissionAccess.None;
			UpdateTablePermission(permission);
		}

		/// <summary>
		/// Table access for one user as a scalar, with NULL mapped to TablePermissionAccess.None
		/// and the same unboxing requirement on the result type.
		/// </summary>
		public override TablePermissionAccess GetTablePermission(Int32 userId, Guid tableId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetTablePermission");
			comm.AddInParameter("@userId", DbType.Int32, userId);
			comm.AddInParameter("@tableId", DbType.Guid, tableId);

			object oRes = Provider.ExecuteScalar(comm);

			// For example, if the procedure returns NULL for a user with no grant on the table,
			// this returns None rather than throwing.
			if (DBNull.Value.Equals(oRes))
				return TablePermissionAccess.None;

			return (TablePermissionAccess)oRes;
		}

		/// <summary>
		/// Removes all permissions of a workflow in one procedure call, unlike the per-object
		/// delete, which only resets access to None.
		/// </summary>
		public override void DeleteWorkflowPermissions(Guid workflowId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_DeleteWorkflowPermissions");
			comm.AddInParameter("@workflowId", DbType.Guid, workflowId);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Bulk removal for one activity, sent as a single call to the database.
		/// </summary>
		public override void DeleteActivityPermissions(Guid activityId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_DeleteActivityPermissions");
			comm.AddInParameter("@activityId", DbType.Guid, activityId);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Every public and internal method builds its command here, so each one gets the
		/// configured timeout instead of the provider default.
		/// </summary>
		private DbCommand CreateCommandByCommandType(CommandType commandType, string commandText)
		{
			var comm = Provider.CreateCommandByCommandType(commandType, commandText);
			// The configuration is read again for each command, so a changed timeout setting takes
			// effect on the next call.
			comm.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
			return comm;
		}

		/// <summary>
		/// Sends the activity id to the inheritance procedure and returns nothing, so the caller
		/// gets no count of the permissions that were inherited.
		/// </summary>
		public override void InheritWorkflowPermissions(Guid activityId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_InheritWorkflowPermissions");
			comm.AddInParameter("@activityId", DbType.Guid, activityId);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Loads one workflow permission by its own id; only the first row is read, and null comes
		/// back when the procedure returns no row.
		/// </summary>
		internal override Permission GetWorkflowPermission(Guid permissionId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetWorkflowPermissionById");
			comm.AddInParameter("@permissionId", DbType.Guid, permissionId);

			Permission wfPerm = null;

			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				// An if, not a while, makes any extra rows after the first be ignored.
				if (reader.Read())
				{
					wfPerm = new Permission(
						reader.Get<Guid>	("fldGuid"),
						reader.Get<Guid>	("fldItemId"),
						reader.Get<Int32?>	("fldUserId"),
						reader.Get<String>	("fldUserDisplayName"),
						reader.Get<Int32?>	("fldOrgId"),
						reader.Get<String>	("fldOrgName"),
						reader.Get<String>	("fldOrgPath"),
						reader.Get<ActivityPermissionAccess>("fldPermCode"),
						reader.Get<Guid>	("fldTAct"),
						reader.Get<ProcessRole>("fldTActRole"),
						reader.Get<Boolean>	("fldEntireOrg"),
						reader.Get<CascadeType>("fldCascadeType"),
						reader.Get<Boolean>	("fldPublicMode")
					);
				}
			}
			return wfPerm;
		}

		/// <summary>
		/// Same single-row lookup for activity permissions; the result is null when no row matches.
		/// </summary>
		internal override Permission GetActivityPermission(Guid permissionId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetActivityPermissionById");
			comm.AddInParameter("@permissionId", DbType.Guid, permissionId);

			Permission wfPerm = null;

			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				if (reader.Read())
				{
					wfPerm = new Permission(
						reader.Get<Guid>	("fldGuid"),
						reader.Get<Guid>	("fldItemId"),
						reader.Get<Int32?>	("fldUserId"),
						reader.Get<String>	("fldUserDisplayName"),
						reader.Get<Int32?>	("fldOrgId"),
						reader.Get<String>	("fldOrgName"),
						reader.Get<String>	("fldOrgPath"),
						reader.Get<ActivityPermissionAccess>("fldPermCode"),
						reader.Get<Guid>	("fldTAct"),
						reader.Get<ProcessRole>("fldTActRole"),
						reader.Get<Boolean>	("fldEntireOrg"),
						reader.Get<CascadeType>("fldCascadeType"),
						reader.Get<Boolean>	("fldPublicMode")
					);
				}
			}
			return wfPerm;
		}

		/// <summary>
		/// Single-row lookup that builds a TablePermission, or returns null when no row comes back.
		/// </summary>
		internal override TablePermission GetTablePermission(Guid permissionId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_GetTablePermissionById");
			comm.AddInParameter("@permissionId", DbType.Guid, permissionId);

			TablePermission wfPerm = null;

			using (IDataReader reader = Provider.ExecuteReader(comm))
			{
				if (reader.Read())
				{
					wfPerm = new TablePermission(
						reader.Get<Guid>	("fldGuid"),
						reader.Get<Guid>	("fldItemId"),
						reader.Get<Int32?>	("fldUserId"),
						reader.Get<String>	("fldUserDisplayName"),
						reader.Get<Int32?>	("fldOrgId"),
						reader.Get<String>	("fldOrgName"),
						reader.Get<String>	("fldOrgPath"),
						reader.Get<TablePermissionAccess>("fldPermCode"),
						reader.Get<Guid>	("fldTAct"),
						reader.Get<ProcessRole>("fldTActRole"),
						reader.Get<Boolean>	("fldEntireOrg"),
						reader.Get<CascadeType>("fldCascadeType"),
						reader.Get<Boolean>	("fldPublicMode")
					);
				}
			}
			return wfPerm;
		}

		/// <summary>
		/// Removes a workflow permission by its id through a dedicated procedure, unlike the public
		/// overload that resends the record with None access.
		/// </summary>
		internal override void DeleteWorkflowPermission(Guid permissionId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_DeleteWorkflowPermission");
			comm.AddInParameter("@permissionId", DbType.Guid, permissionId);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Id-based delete for activity permissions, sent as one call with no read beforehand.
		/// </summary>
		internal override void DeleteActivityPermission(Guid permissionId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_DeleteActivityPermission");
			comm.AddInParameter("@permissionId", DbType.Guid, permissionId);
			Provider.ExecuteNonQuery(comm);
		}

		/// <summary>
		/// Id-based delete for table permissions; the caller gets no signal when the id does not
		/// exist.
		/// </summary>
		internal override void DeleteTablePermission(Guid permissionId)
		{
			DbCommand comm = CreateCommandByCommandType(CommandType.StoredProcedure, "spPerm_DeleteTablePermission");
			comm.AddInParameter("@permissionId", DbType.Guid, permissionId);
			Provider.ExecuteNonQuery(comm);
		}
	}
}
