/*
 * Maps role-based access control operations onto stored procedures in the [rbac] schema. Each call
 * becomes a DbCommand with named parameters, and the reader columns or output parameters are
 * copied back into RoleEntry, RoleAssignmentEntry and RuleEntry objects. Methods that deal with
 * assignments or access rights branch on the ResourceId's IdentityType. A Resource identity
 * selects the resource-level procedure and sends its Guid. Any other identity selects the
 * instance-level procedure and adds the resource Guid and the instance number. Parameters shared
 * by both branches are appended after the branch, no state is kept between calls, and every
 * command runs through the inherited Provider.
 */
using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SelleZo.Sequence.Data.Sql
{
    /// <summary>
    /// Supplies bodies for the protected members inherited from AccessControlDataProvider; each
    /// body builds one stored-procedure command and runs it through Provider.
    /// </summary>
    internal class SqlAccessControlDataProvider : AccessControlDataProvider
    {
        /// <summary>
        /// Returns the shared SqlDbRetryErrorPolicy.Instance, so every read of this property yields
        /// the same object rather than a new policy.
        /// </summary>
        protected override IRetryErrorDetectionPolicy ErrorDetection
        {
            get { return SqlDbRetryErrorPolicy.Instance; }
        }

        /// <summary>
        /// Creates a role under the module and returns the int Id column from the result. GetRoles
        /// later reports this internal number as RoleEntry.InternalId, while the Guid id passed
        /// here comes back as the UId column.
        /// </summary>
        protected override int AddRole(Guid moduleId, Guid id, string roleName, string roleDescription)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[AddRole]");
            int internalId = 0;

            cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);
            cmd.AddInParameter("id", DbType.Guid, id);
            cmd.AddInParameter("name", DbType.String, roleName);
            cmd.AddInParameter("description", DbType.String, roleDescription);

            using (IDataReader reader = Provider.ExecuteReader(cmd))
            {
                // Only the first row is read; if the procedure returns no row, internalId stays 0
                // and the caller receives 0.
                if (reader.Read())
                {
                    internalId = reader.Get<int>("Id");
                }
            }

            return internalId;
        }

        /// <summary>
        /// Inserts one assignment described by entry on either a whole resource or a single
        /// instance. It returns the long Id from the first result row, or 0 when the procedure
        /// returns no row.
        /// </summary>
        protected override long AddRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
        {
            DbCommand cmd;

            // A Resource identity is cast to ResourceId<Guid> and only its Id is sent. Every other
            // IdentityType is treated as InstanceId<Guid, long>, whose ActivityInstanceId and
            // UserId are sent as the assigned-by values.
            if (resourceId.IdentityType == ResourceIdType.Resource)
            {
                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[AddResourceRoleAssignment]");
                cmd.AddInParameter("resourceUId", DbType.Guid, (resourceId as ResourceId<System.Guid>).Id);
            }
            else
            {
                InstanceId<Guid, long> instanceResourceId = (resourceId as InstanceId<Guid, long>);

                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[AddInstanceRoleAssignment]");
                cmd.AddInParameter("resourceUId", DbType.Guid, instanceResourceId.ResourceId);
                cmd.AddInParameter("instanceId", DbType.Int64, instanceResourceId.Id);
                cmd.AddInParameter("assignedByActivityInstanceId", DbType.Int64, instanceResourceId.ActivityInstanceId);
                cmd.AddInParameter("assignedByUserId", DbType.Int32, instanceResourceId.UserId);
            }

            long id = 0;

            // These parameters are added after either branch, so both procedures receive them.
            // entry.Type is sent as a byte, the same Type column that GetRoleAssignments reads
            // back as RoleAssignmentEntryType.
            cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);
            cmd.AddInParameter("roleId", DbType.Int32, entry.RoleInternalId);
            cmd.AddInParameter("type", DbType.Byte, entry.Type);
            cmd.AddInParameter("groupId", DbType.Int32, entry.GroupId);
            cmd.AddInParameter("roleInGroupId", DbType.Int32, entry.RoleInGroupId);
            cmd.AddInParameter("userId", DbType.Int32, entry.UserId);

            using (IDataReader reader = Provider.ExecuteReader(cmd))
            {
                if (reader.Read())
                {
                    id = reader.Get<long>("Id");
                }
            }

            return id;
        }

        protected override void DeleteRole(int roleId)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[DeleteRole]");

            cmd.AddInParameter("roleId", DbType.Int32, roleId);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Removes an assignment matched by the resource identity plus the entry's role, type,
        /// group, role-in-group and user values, not by its Id. It returns the Id column of the
        /// first result row, or 0 when the procedure returns none.
        /// </summary>
        protected override long DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
        {
            DbCommand cmd;

            long id = 0L;

            if (resourceId.IdentityType == ResourceIdType.Resource)
            {
                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[DeleteResourceRoleAssignment]");
                cmd.AddInParameter("resourceUId", DbType.Guid, (resourceId as ResourceId<System.Guid>).Id);
            }
            else
            {
                InstanceId<Guid, long> instanceResourceId = (resourceId as InstanceId<Guid, long>);

                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[DeleteInstanceRoleAssignment]");
                cmd.AddInParameter("resourceUId", DbType.Guid, instanceResourceId.ResourceId);
                cmd.AddInParameter("instanceId", DbType.Int64, instanceResourceId.Id);
                cmd.AddInParameter("assignedByActivityInstanceId", DbType.Int64, instanceResourceId.ActivityInstanceId);
                cmd.AddInParameter("assignedByUserId", DbType.Int32, instanceResourceId.UserId);
            }

            cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);
            cmd.AddInParameter("roleId", DbType.Int32, entry.RoleInternalId);
            cmd.AddInParameter("type", DbType.Byte, entry.Type);
            cmd.AddInParameter("groupId", DbType.Int32, entry.GroupId);
            cmd.AddInParameter("roleInGroupId", DbType.Int32, entry.RoleInGroupId);
            cmd.AddInParameter("userId", DbType.Int32, entry.UserId);

            using (IDataReader reader = Provider.ExecuteReader(cmd))
            {
                if (reader.Read())
                {
                    id = reader.Get<long>("Id");
                }
            }

            return id;
        }

        /// <summary>
        /// Removes one assignment by its long Id within the module and the resource or instance.
        /// </summary>
        protected override void DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, long id)
        {
            DbCommand cmd;

            if (resourceId.IdentityType == ResourceIdType.Resource)
            {
                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[DeleteResourceRoleAssignmentById]");
                cmd.AddInParameter("resourceUId", DbType.Guid, (resourceId as ResourceId<System.Guid>).Id);
            }
            else
            {
                // This instance branch sends only the resource Guid and the instance number. The
                // assigned-by values that the other instance branches pass are not included here.
                InstanceId<Guid, long> instanceResourceId = (resourceId as InstanceId<Guid, long>);

                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[DeleteInstanceRoleAssignmentById]");
                cmd.AddInParameter("resourceUId", DbType.Guid, instanceResourceId.ResourceId);
                cmd.AddInParameter("instanceId", DbType.Int64, instanceResourceId.Id);
            }

            cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);
            cmd.AddInParameter("id", DbType.Int64, id);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Removes every assignment on the resource or instance under the module; nothing is read
        /// back.
        /// </summary>
        protected override void DeleteAllRoleAssignments(Guid moduleId, ResourceId resourceId)
        {
            DbCommand cmd;

            if (resourceId.IdentityType == ResourceIdType.Resource)
            {
                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[DeleteResourceRoleAssignments]");
                cmd.AddInParameter("resourceUId", DbType.Guid, (resourceId as ResourceId<System.Guid>).Id);
            }
            else
            {
                InstanceId<Guid, long> instanceResourceId = (resourceId as InstanceId<Guid, long>);

                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[DeleteInstanceRoleAssignments]");
                cmd.AddInParameter("resourceUId", DbType.Guid, instanceResourceId.ResourceId);
                cmd.AddInParameter("instanceId", DbType.Int64, instanceResourceId.Id);
                cmd.AddInParameter("assignedByActivityInstanceId", DbType.Int64, instanceResourceId.ActivityInstanceId);
                cmd.AddInParameter("assignedByUserId", DbType.Int32, instanceResourceId.UserId);
            }

            cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Loads all assignments on the resource or instance into a new list, which is empty when
        /// the procedure returns no rows.
        /// </summary>
        protected override IEnumerable<RoleAssignmentEntry> GetRoleAssignments(Guid moduleId, ResourceId resourceId)
        {
            List<RoleAssignmentEntry> assignments = new List<RoleAssignmentEntry>();

            DbCommand cmd;

            if (resourceId.IdentityType == ResourceIdType.Resource)
            {
                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[GetResourceRoleAssignments]");
                cmd.AddInParameter("resourceUId", DbType.Guid, (resourceId as ResourceId<System.Guid>).Id);
            }
            else
            {
                InstanceId<Guid, long> instanceResourceId = (resourceId as InstanceId<Guid, long>);

                cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[GetInstanceRoleAssignments]");
                cmd.AddInParameter("resourceUId", DbType.Guid, instanceResourceId.ResourceId);
                cmd.AddInParameter("instanceId", DbType.Int64, instanceResourceId.Id);
                cmd.AddInParameter("assignedByActivityInstanceId", DbType.Int64, instanceResourceId.ActivityInstanceId);
                cmd.AddInParameter("assignedByUserId", DbType.Int32, instanceResourceId.UserId);
            }

            cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);

            // CommandBehavior.CloseConnection ties the connection's lifetime to the reader, so
            // disposing the reader at the end of the using block also closes the connection.
            using (IDataReader reader = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
            {
                while (reader.Read())
                {
                    RoleAssignmentEntry entry = new RoleAssignmentEntry();

                    entry.Id = reader.Get<long>("Id");
                    entry.RoleInternalId = reader.Get<int>("RoleId");
                    entry.GroupId = reader.Get<int?>("GroupId");
                    entry.UserId = reader.Get<int?>("UserId");
                    entry.Type = reader.Get<RoleAssignmentEntryType>("Type");
                    entry.RoleInGroupId = reader.Get<int?>("RoleInGroupId");

                    // AssignedByActivityInstanceId and AssignedByUserId are read only for instance
                    // identities. For resource identities these properties keep whatever default
                    // RoleAssignmentEntry gives them.
                    if (resourceId.IdentityType == ResourceIdType.Instance)
                    {
                        entry.AssignedByActivityInstanceId = reader.Get<long?>("AssignedByActivityInstanceId");
                        entry.AssignedByUserId = reader.Get<int?>("AssignedByUserId");
                    }

                    assignments.Add(entry);
                }
            }

            return assignments;
        }

        /// <summary>
        /// Lists the module's roles. The int Id column becomes InternalId, the value
        /// AddRoleAssignment, UpdateRole and DeleteRole work with, and the UId column becomes the
        /// Guid Id.
        /// </summary>
        protected override IEnumerable<RoleEntry> GetRoles(Guid moduleId)
        {
            List<RoleEntry> roles = new List<RoleEntry>();

            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[GetRoles]");
            cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);

            using (IDataReader reader = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
            {
                while (reader.Read())
                {
                    RoleEntry role = new RoleEntry();

                    role.InternalId = reader.Get<int>("Id");
                    role.Id = reader.Get<System.Guid>("UId");
                    role.Name = reader.Get<string>("Name");
                    role.Description = reader.Get<string>("Description");
                    role.IsSytem = reader.Get<bool>("IsSystem");

                    roles.Add(role);
                }
            }

            return roles;
        }

        /// <summary>
        /// Returns the rule for one role on one component, or null when no row comes back. If
        /// several rows come back, each overwrites the previous one and the last row read is
        /// returned.
        /// </summary>
        protected override RuleEntry GetRule(Guid moduleId, int roleId, Guid componentId)
        {
            RuleEntry rule = null;

            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[GetRule]");
            cmd.AddInParameter("componentUId", DbType.Guid, componentId);
            cmd.AddInParameter("roleId", DbType.Int32, roleId);

            using (IDataReader reader = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
            {
                while (reader.Read())
                {
                    rule = new RuleEntry();

                    rule.Id = reader.Get<int>("Id");
                    rule.RoleInternalId = reader.Get<int>("RoleId");
                    rule.ComponentId = reader.Get<Guid>("ComponentUId");
                    rule.AllowMask = reader.Get<int>("AllowMask");
                    rule.DenyMask = reader.Get<int>("DenyMask");
                }
            }

            return rule;
        }

        /// <summary>
        /// Returns one RuleEntry per row for the component, in the order the procedure yields them,
        /// carrying each role's AllowMask and DenyMask. The list is empty when there are no rows.
        /// </summary>
        protected override IEnumerable<RuleEntry> GetRules(Guid moduleId, Guid componentId)
        {
            List<RuleEntry> rules = new List<RuleEntry>();

            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[GetRules]");
            cmd.AddInParameter("componentUId", DbType.Guid, componentId);

            using (IDataReader reader = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
            {
                while (reader.Read())
                {
                    RuleEntry rule = new RuleEntry();

                    rule.Id = reader.Get<int>("Id");
                    rule.RoleInternalId = reader.Get<int>("RoleId");
                    rule.ComponentId = reader.Get<Guid>("ComponentUId");
                    rule.AllowMask = reader.Get<int>("AllowMask");
                    rule.DenyMask = reader.Get<int>("DenyMask");

                    rules.Add(rule);
                }
            }

            return rules;
        }

        /// <summary>
        /// Identifies the role only by InternalId and sends only name and description, so the Guid
        /// Id and IsSytem cannot be changed through this call.
        /// </summary>
        protected override void UpdateRole(RoleEntry role)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[UpdateRole]");

            cmd.AddInParameter("id", DbType.Int32, role.InternalId);
            cmd.AddInParameter("name", DbType.String, role.Name);
            cmd.AddInParameter("description", DbType.String, role.Description);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// The rule is addressed by component Guid and role InternalId; entry.Id is not sent, so
        /// only the two masks are written.
        /// </summary>
        protected override void UpdateRule(RuleEntry entry)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "[rbac].[UpdateRule]");

            cmd.AddInParameter("componentUId", DbType.Guid, entry.ComponentId);
            cmd.AddInParameter("roleId", DbType.Int32, entry.RoleInternalId);
            cmd.AddInParameter("allowMask", DbType.Int32, entry.AllowMask);
            cmd.AddInParameter("denyMask", DbType.Int32, entry.DenyMask);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Gets a user's allow and deny masks for a component on a resource or instance, returned
        /// through two Int32 output parameters instead of a result set.
        /// </summary>
        protected override void GetAccessRights(Guid moduleId, Guid componentId, ResourceId resourceId, int userId, out int allowMask, out int denyMask)
        {
            // The procedure name is chosen first because creating the command needs it. The same
            // IdentityType test is repeated below to choose the parameters.
            string method = resourceId.IdentityType == ResourceIdType.Resource ?
                "[rbac].[GetResourceAccessRightsByUser]" :
                "[rbac].[GetInstanceAccessRightsByUser]";

            using (DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, method))
            {
                cmd.AddInParameter("userId", DbType.Int32, userId);
                cmd.AddInParameter("moduleUId", DbType.Guid, moduleId);
                cmd.AddInParameter("componentUId", DbType.Guid, componentId);

                if (resourceId.IdentityType == ResourceIdType.Resource)
                {
                    cmd.AddInParameter("resourceUId", DbType.Guid, (resourceId as ResourceId<Guid>).Id);
                }
                else
                {
                    // Here the instance branch sends only the resource Guid and the instance
                    // number, without assigned-by values.
                    InstanceId<Guid, long> instanceResourceId = (resourceId as InstanceId<Guid, long>);

                    cmd.AddInParameter("resourceUId", DbType.Guid, instanceResourceId.ResourceId);
                    cmd.AddInParameter("instanceId", DbType.Int64, instanceResourceId.Id);
                }

                // The output parameters must be registered before execution. Their values are only
                // available once ExecuteNonQuery has run the procedure, so they are read
                // afterwards, still inside the using block while the command is alive.
                cmd.AddOutParameter("allowMask", DbType.Int32);
                cmd.AddOutParameter("denyMask", DbType.Int32);

                Provider.ExecuteNonQuery(cmd);

                allowMask = cmd.Parameters["allowMask"].GetValue<int>();
                denyMask = cmd.Parameters["denyMask"].GetValue<int>();
            }
        }
    }
}
