/*
 * Reads and writes the organisation structure in a SQL Server database: roles, users, groups, role
 * assignments, user pictures, profile settings and licence-checked admin and developer flags. Most
 * methods follow one pattern: build a stored-procedure command through Provider, add parameters,
 * run it, and map either the first row or every row of the reader. When no row comes back they
 * return a default such as null, false, Failed, Guid.Empty or DateTime.MinValue. Extended
 * properties of users and groups work differently. Two nested helpers, created lazily and kept for
 * the provider's lifetime, cache table schemas and generate ad hoc SELECT and IF EXISTS UPDATE
 * ELSE INSERT batches. They must be told through UserSchemaChanged or GroupSchemaChanged when the
 * main table's columns change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Hosting;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Utility;
using Group = SelleZo.Sequence.Obs.Group;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// Most overrides build a command with Provider.CreateCommandByCommandType, attach values with
	/// AddInParameter and read the reply inside a using block. Every list is filled completely
	/// before the reader is disposed, so callers receive finished collections rather than queries
	/// over an open reader. Reads that pass CommandBehavior.CloseConnection also close the
	/// underlying connection when the reader is disposed.
	/// </summary>
	class SqlObsDataProvider : ObsDataProvider
	{
		
		[Obsolete]
		internal override OrganizationRole CreateOrganizationRole(string roleName, string roleDescription)
		{
			// The role name doubles as the title (RoleTitle) and isDistinct is false. A role made
			// this way is the same as one made with the four-argument overload given those two
			// choices.
			return CreateOrganizationRole(roleName, roleName, roleDescription, false);
		}

		/// <summary>
		/// Sends every editable field of the role to spObs_UpdateUserRole and returns the Status
		/// column of the first row. If the procedure returns no row, the result stays false.
		/// </summary>
		internal override bool UpdateOrganizationRole(OrganizationRole organizationRole)
		{
			bool updated = false;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_UpdateUserRole");
			command.AddInParameter("RoleId", DbType.String, organizationRole.RoleId);
			command.AddInParameter("RoleName", DbType.String, organizationRole.RoleName);
			command.AddInParameter("RoleTitle", DbType.String, organizationRole.RoleTitle);
			command.AddInParameter("RoleDescription", DbType.String, organizationRole.RoleDesctiption);
			command.AddInParameter("isDistinct", DbType.Boolean, organizationRole.IsDistinctInGroup);

			// CloseConnection ties the connection's lifetime to the reader, so leaving the using
			// block also closes the connection.
			using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				if (reader.Read())
					updated = reader.Get<bool>("Status");
			}
			return updated;
		}

		[Obsolete]
		internal override bool DeleteOrganizationRole(int organizationRoleId)
		{
			// Removes a role by numeric id. The result is the procedure's Status flag, which
			// defaults to false when no row is returned.
			bool deleted = false;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_DeleteUserRole");
			command.AddInParameter("RoleId", DbType.Int32, organizationRoleId);

			using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				if (reader.Read())
					deleted = reader.Get<bool>("Status");
			}
			return deleted;
		}

		internal override bool DeleteOrganizationRole(string name)
		{
			// Same shape as the id overload but keyed by role name through
			// spObs_DeleteUserRoleByName. The result is false unless the first row's Status is
			// true.
			bool deleted = false;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_DeleteUserRoleByName");
			command.AddInParameter("roleName", DbType.String, name);

			using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				if (reader.Read())
					deleted = reader.Get<bool>("Status");
			}
			return deleted;
		}

		internal override OrganizationRole GetOrganizationRoleById(int organizationRoleId)
		{
			// Returns null when no role has the id. Otherwise it maps the first row with
			// CreateUserRoleFromReader, and any further rows are not read.
			OrganizationRole userRole = null;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_GetUserRoleByRoleId");
			command.AddInParameter("@RoleId", DbType.Int32, organizationRoleId);

			using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				if (reader.Read())
					userRole = CreateUserRoleFromReader(reader);
			}
			return userRole;
		}

		internal override IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel,
																			  int organizationRoleId)
		{
			// Returns one pair per row: the user id from fldUserId first and that user's calendar
			// id from fldCalendarId second. An empty reply gives an empty list, never null.
			var list = new List<Pair<int, Guid>>();

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spRT_GetHierarchyRoleUserId");
			command.AddInParameter("@userId", DbType.Int32, userId);
			// The EscalationLevel enum is sent as its integer value, so the procedure sees the
			// enum's numeric codes.
			command.AddInParameter("@escalationLevel", DbType.Int32, escalationLevel);
			command.AddInParameter("@organizationRole", DbType.Int32, organizationRoleId);

			using (IDataReader reader = Provider.ExecuteReader(command))
			{
				while (reader.Read())
					list.Add(new Pair<int, Guid>(reader.Get<int>("fldUserId"), reader.Get<Guid>("fldCalendarId")));
			}
			return list;
		}

		internal override IEnumerable<OrganizationRole> GetOrganizationRoles()
		{
			// Lists every role returned by spObs_GetUserRoles, each mapped by
			// CreateUserRoleFromReader. With no roles the result is an empty list.
			var list = new List<OrganizationRole>();

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_GetUserRoles");
			using (IDataReader reader = Provider.ExecuteReader(command))
			{
				while (reader.Read())
					list.Add(CreateUserRoleFromReader(reader));
			}
			return list;
		}

		internal override IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId)
		{
			// Roles that spObs_GetGroupUserRoles reports for one group, in the order the procedure
			// returns them.
			var list = new List<OrganizationRole>();

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_GetGroupUserRoles");
			command.AddInParameter("GroupId", DbType.Int32, groupId);

			using (IDataReader reader = Provider.ExecuteReader(command))
			{
				while (reader.Read())
					list.Add(CreateUserRoleFromReader(reader));
			}
			return list;
		}

		internal override IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId)
		{
			// The group id travels as the OrgId parameter. Each row is mapped by
			// CreateRoleAssignmentFromReader, so the procedure must return TitleId, Name, Title,
			// IsGroupManager and UserId columns.
			var list = new List<RoleAssignment>();

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_GetRoleAssignmentsForGroup");
			command.AddInParameter("OrgId", DbType.Int32, groupId);

			using (IDataReader reader = Provider.ExecuteReader(command))
			{
				while (reader.Read())
					list.Add(CreateRoleAssignmentFromReader(reader));
			}
			return list;
		}

		internal override OrganizationRole GetOrganizationRoleByName(string name)
		{
			// Every row is read and each one overwrites role. With several matching rows the last
			// one wins, and with none the result is null.
			OrganizationRole role = null;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_GetOrganizationRoleByName");
			command.AddInParameter("name", DbType.String, name);
			using (IDataReader reader = Provider.ExecuteReader(command))
			{
				while (reader.Read())
				{
					role = CreateUserRoleFromReader(reader);
				}
			}
			return role;
		}

		internal override OrganizationRole CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct)
		{
			// The procedure is expected to return the new role as a row. If it returns none, the
			// method returns null instead of throwing. roleAlias is stored as RoleTitle and
			// isDistinct as the distinct-in-group flag.
			OrganizationRole role = null;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_CreateUserRole");
			command.AddInParameter("name", DbType.String, roleName);
			command.AddInParameter("RoleTitle", DbType.String, roleAlias);
			command.AddInParameter("RoleDescription", DbType.String, roleDescription);
			command.AddInParameter("isDistinct", DbType.Boolean, isDistinct);

			using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				if (reader.Read())
					role = CreateUserRoleFromReader(reader);
			}
			return role;
		}

		internal override IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId)
		{
			// Assignments of one user inside one group. Each row goes through the same mapper as
			// GetRoleAssignmentsForGroup, so the same five columns are required.
			List<RoleAssignment> roleAssignments = new List<RoleAssignment>();

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_GetRoleAssignmentForGroupByUser");
			command.AddInParameter("groupId", DbType.Int32, groupId);
			command.AddInParameter("userId", DbType.Int32, userId);
			using (IDataReader reader = Provider.ExecuteReader(command))
			{
				while (reader.Read())
				{
					roleAssignments.Add(CreateRoleAssignmentFromReader(reader));
				}
			}
			return roleAssignments;
		}

		internal override void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments)
		{
			// Builds an in-memory table whose three int columns, in this order, line up with the
			// [dbo].[RoleAssignments] table type. A DataTable sent as a table-valued parameter is
			// matched to the type by column position.
			DataTable employeeGroupRolesTable = new DataTable("RoleAssignments");
			employeeGroupRolesTable.Columns.Add(new DataColumn("fldOrgId", typeof(int)));
			employeeGroupRolesTable.Columns.Add(new DataColumn("fldEmployeeId", typeof(int)));
			employeeGroupRolesTable.Columns.Add(new DataColumn("fldTitleId", typeof(int)));

			foreach (RoleAssignment roleAssignment in roleAssignments)
			{
				DataRow row = employeeGroupRolesTable.NewRow();
				// Every row gets the groupId argument; only UserId and TitleId come from each
				// item. An empty sequence sends an empty table to the procedure.
				row["fldOrgId"] = groupId;
				row["fldEmployeeId"] = roleAssignment.UserId;
				row["fldTitleId"] = roleAssignment.TitleId;
				employeeGroupRolesTable.Rows.Add(row);
			}

			// A SqlClient SqlParameter with SqlDbType.Structured is how a DataTable is passed as a
			// table-valued parameter, and TypeName names the server-side table type. Adding it to
			// the command's parameters assumes the command Provider creates is a SQL Server
			// command.
			var param = new System.Data.SqlClient.SqlParameter("@roleAssignments", SqlDbType.Structured);
			param.Value = employeeGroupRolesTable;
			param.TypeName = "[dbo].[RoleAssignments]";

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_AddEmployeeRolesInGroup");
			command.Parameters.Add(param);
			// Returns nothing; the affected-row count from ExecuteNonQuery is discarded.
			Provider.ExecuteNonQuery(command);
		}


		private RoleAssignment CreateRoleAssignmentFromReader(IDataReader reader)
		{
			// Maps the reader's current row to a RoleAssignment. Any exception while reading the
			// five columns is rethrown as the exception built by DbThrowUtil.DbException, whose
			// message begins with the original exception's message.
			RoleAssignment roleAssignment = null;
			try
			{
				roleAssignment = new RoleAssignment
				{
					TitleId = reader.Get<int>("TitleId"),
					Name = reader.Get<string>("Name"),
					Title = reader.Get<string>("Title"),
					IsGroupManager = reader.Get<bool>("IsGroupManager"),
					UserId = reader.Get<int>("UserId"),
				};
			}
			catch (Exception ex)
			{
				throw DbThrowUtil.DbException(ex.Message + "An error was encountered when trying to retrieve role information from the database.");
			}
			return roleAssignment;
		}

		internal override Guid GetDefaultCalendar()
		{
			// Returns Guid.Empty when spObs_GetDefaultCalendar yields no row. Otherwise it returns
			// the defaultCalendarGuid column of the first row.
			Guid defaultCalendarGuid = Guid.Empty;

			DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
																	"spObs_GetDefaultCalendar");
			using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
			{
				if (reader.Read())
					defaultCalendarGuid = reader.Get<Guid>("defaultCalendarGuid");
			}
			return defaultCalendarGuid;
		}

		internal override IDictionary<string, int> GetProductValues()
		{
			// Counts three figures in one text batch: active employees, active employees who are
			// global admins or developers, and all rows of tblTemplateWorkflowSpaces. The
			// dictionary keys are Users, Developers and WorkflowSpaces.
			var values = new Dictionary<string, int>();

			// Each variable starts at 0 and the batch ends with a single-row SELECT of all three.
			// Because of the fldActive = 1 filter, an inactive developer counts neither as a user
			// nor as a developer.
			DbCommand command = Provider.CreateCommandByCommandType(CommandType.Text,
								   @"DECLARE @NumOfUsers int
                DECLARE	@NumOfDevelopers int
                DECLARE	@NumOfWorkflowSpaces int
            	
                SET	@NumOfUsers = 0
                SET	@NumOfDevelopers = 0
                SET	@NumOfWorkflowSpaces = 0
            	
                SELECT	@NumOfUsers = COUNT(fldEmployeeId)
                FROM	tblEmployees
                WHERE	fldActive = 1
            	
                SELECT	@NumOfDevelopers = COUNT(fldEmployeeId)
                FROM	tblEmployees
                WHERE	fldActive = 1 AND (fldGlobalAdmin = 1 OR fldDeveloper = 1)
            	
                SELECT @NumOfWorkflowSpaces= COUNT(fldGuid)	
                FROM	tblTemplateWorkflowSpaces
            	
                SELECT	@NumOfUsers AS NumOfUsers, 
                        @NumOfDevelopers AS NumOfDevelopers, 
                        @NumOfWorkflowSpaces AS NumOfWorkflowSpaces");
			using (IDataReader reader = Provider.ExecuteReader(command))
			{
				// When no row is read the dictionary stays empty, and indexing a key such as Users
				// on it throws KeyNotFoundException.
				if (reader.Read())
				{
					values.Add("Users", reader.Get<int>("NumOfUsers"));
					values.Add("Developers", reader.Get<int>("NumOfDevelopers"));
					values.Add("WorkflowSpaces", reader.Get<int>("NumOfWorkflowSpaces"));
				}
			}

			return values;
		}

        internal override bool IsExistsUsersWithoutRole(int groupId)
        {
            // ExecuteScalar yields the first column of the first row. The unboxing cast to bool
            // needs that value to be a non-null bit; NULL, DBNull or no row makes the cast throw.
            // The other bool-returning scalar methods below follow the same rule.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_IsExistsUsersWithoutRole");
            command.AddInParameter("groupId", DbType.Int32, groupId);
            return (bool)Provider.ExecuteScalar(command);
        }

        internal override bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId)
        {
            // Asks spObs_IsGroupManagerOfGroupInObsHierarchy whether userId manages groupId
            // somewhere in the hierarchy. It follows the same bool-cast rule.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_IsGroupManagerOfGroupInObsHierarchy");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("groupId", DbType.Int32, groupId);
            return (bool)Provider.ExecuteScalar(command);
        }

        internal override bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId)
        {
            // Same hierarchy check as above, but it asks whether managerId manages the given user
            // rather than a group.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_IsGroupManagerOfUserInObsHierarchy");
            command.AddInParameter("managerId", DbType.Int32, managerId);
            command.AddInParameter("userId", DbType.Int32, userId);
            return (bool)Provider.ExecuteScalar(command);
        }

        internal override void InitializeSettings(out UserPasswordFormat passwordFormat)
        {
            // Encrypted is the value kept when spObs_InitializeSettings returns no row. Otherwise
            // the fldPasswordFormatId column of the first row is read as the enum.
            passwordFormat = UserPasswordFormat.Encrypted;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_InitializeSettings");
            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                if (reader.Read())
                {
                    passwordFormat = reader.Get<UserPasswordFormat>("fldPasswordFormatId");
                }
            }
        }

        internal override DbTableSchema GetTableSchema(string tableName)
        {
            // Collects column metadata for tableName without reading any data. The
            // extended-property helpers use it to choose which columns to select and how to type
            // upsert parameters.
            DbTableSchema schema = new DbTableSchema();

            // The table name is placed between square brackets in the query text. The helpers call
            // this with the fixed names tblEmployees, tblEmployeeExtendedProperties,
            // tblOrganization and tblOrganizationExtendedProperties.
            string ssql = string.Format("SELECT TOP 1 [{0}].* FROM [{0}] WITH(NOLOCK)", tableName);

            DbCommand command = Provider.CreateSqlStringCommand(ssql);
            // SchemaOnly makes the server return only result-set metadata, so the TOP 1 and NOLOCK
            // rows are never fetched. KeyInfo adds key information, which fills the IsKey column
            // read below.
            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo | CommandBehavior.CloseConnection))
            {
                // GetSchemaTable returns one row per result column. The Field<T> reads expect the
                // standard schema-table column types, for example ColumnSize as int and
                // NumericPrecision as short.
                foreach (var row in reader.GetSchemaTable().Rows.Cast<System.Data.DataRow>())
                {
                    DbTableColumn column = new DbTableColumn();
                    column.ColumnName = row.Field<string>("ColumnName");
                    column.Ordinal = row.Field<int>("ColumnOrdinal");
                    column.Size = row.Field<int>("ColumnSize");
                    column.IsLong = row.Field<bool>("IsLong");
                    column.AllowDbNull = row.Field<bool>("AllowDBNull");
                    column.IsAutoIncrement = row.Field<bool>("IsAutoIncrement");
                    column.IsKey = row.Field<bool>("IsKey");
                    column.IsUnique = row.Field<bool>("IsUnique");
                    // The DbType is derived from the CLR type in DataType through DbTypeConvertor.
                    // The upsert helpers later use this DbType to type their parameters.
                    column.DbType = DbTypeConvertor.ToDbType(row.Field<Type>("DataType"));
                    // The schema table holds DBNull rather than null for types without precision
                    // or scale. Those values are skipped.
                    if (!row.IsNull("NumericPrecision"))
                    {
                        column.Precision = row.Field<short>("NumericPrecision");
                    }
                    if (!row.IsNull("NumericScale"))
                    {
                        column.Scale = row.Field<short>("NumericScale");
                    }
                    // Every column goes into the schema. Key columns are also added to the
                    // primary-key list, so they appear in both.
                    schema.AddColumn(column);
                    if (column.IsKey)
                    {
                        schema.AddPrimaryKeyColumn(column);
                    }
                }
            }

            return schema;
        }


        #region User

        /// <summary>
        /// Set on first use by UserTableHelper and kept for the provider's lifetime, together with
        /// the schemas it cached.
        /// </summary>
        UserExtendedPropertiesHelper userTableHelper;
        /// <summary>
        /// Lazy accessor whose first access runs two schema queries in the helper constructor.
        /// CreateUser, UpdateUser, GetUserExtendedProperties,
        /// CreateUserExtendedPropertiesFromReader and UserSchemaChanged all reach the helper
        /// through it.
        /// </summary>
        private UserExtendedPropertiesHelper UserTableHelper
        {
            get
            {
                if (userTableHelper == null)
                {
                    userTableHelper = new UserExtendedPropertiesHelper(this);
                }
                return userTableHelper;
            }
        }

        /// <summary>
        /// Caches the schemas of tblEmployees and tblEmployeeExtendedProperties and derives from
        /// them the SQL that reads and writes user extended properties. tblEmployees columns not in
        /// the known list are returned read-only. tblEmployeeExtendedProperties columns other than
        /// fldEmployeeId are the ones CreateUpsertCommand can write.
        /// </summary>
        private class UserExtendedPropertiesHelper
        {
            // The fields in tblEmployees that we already know about
            private static readonly string[] groupKnownFields = new string[] {
                "fldEmployeeId"
                , "fldEmpName"
                , "fldEmpLastName"
                , "fldEmpUseName"
                , "fldEmail"
                , "fldTenant"
                , "fldGroup"
                , "fldPassword"
                , "fldPasswordFormatId"
                , "fldLanguage"
                , "fldId"
                , "fldTitle"
                , "fldCalendarId"
                , "fldGlobalAdmin"
                , "fldDeveloper"
                , "fldActive"
                , "fldUserGMT"
                , "fldTimeZoneId"
                , "fldIsFromAD"
                , "fldADFilterId"
            };

            /// <summary>
            /// Back-reference used for GetTableSchema and for Provider's command and parameter
            /// factories.
            /// </summary>
            private readonly SqlObsDataProvider provider;

            /// <summary>
            /// Schema snapshots taken in the constructor. OnUserTableChanged re-reads the employees
            /// schema; the extended-properties schema is kept for the helper's lifetime.
            /// </summary>
            private DbTableSchema tblEmployeesTableSchema;
            private DbTableSchema tblEmployeeExtendedPropertiesTableSchema;

            /// <summary>
            /// Cached two-statement SELECT text. Null means it must be rebuilt, and rebuilding also
            /// refreshes the two field arrays below.
            /// </summary>
            private string selectSqlString;
            /// <summary>
            /// Both arrays are filled only by EnsureSelectCommandText, so they stay null until
            /// SelectCommandText has been read once.
            /// </summary>
            private string[] userReadOnlyFields;
            private string[] extendedPropFields;

            /// <summary>
            /// Reads both schemas immediately, so both tables must exist the first time
            /// UserTableHelper is touched.
            /// </summary>
            internal UserExtendedPropertiesHelper(SqlObsDataProvider provider)
            {
                this.provider = provider;
                // Empty new transaction scope because we don't want this to get rolled back later.
                using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
                {
                    tblEmployeesTableSchema = provider.GetTableSchema("tblEmployees");
                    tblEmployeeExtendedPropertiesTableSchema = provider.GetTableSchema("tblEmployeeExtendedProperties");
                }
            }

            /// <summary>
            /// Rebuilds the text on the first read after construction or after OnUserTableChanged,
            /// then serves the cached string.
            /// </summary>
            internal string SelectCommandText
            {
                get
                {
                    EnsureSelectCommandText();
                    return selectSqlString;
                }
            }

            /// <summary>
            /// Returns a fresh read-only copy on each call. SelectCommandText must have been read
            /// first, or the array is still null.
            /// </summary>
            internal IList<string> UserReadonlyFields
            {
                get { return userReadOnlyFields.ToList().AsReadOnly(); }
            }

            /// <summary>
            /// Same copy-on-read behaviour as UserReadonlyFields. It lists the
            /// tblEmployeeExtendedProperties columns other than fldEmployeeId.
            /// </summary>
            internal IList<string> ExtendedPropertiesFields
            {
                get { return extendedPropFields.ToList().AsReadOnly(); }
            }

            private string SafeVariableName(string name)
            {
                // Replaces each run of whitespace, single quotes, double quotes, opening brackets,
                // closing brackets or hyphens with one underscore; other characters are kept. For
                // example "Cost Center" becomes "Cost_Center", and "a--b" becomes "a_b" because
                // the whole hyphen run is matched at once.
                Regex spaceReplacer = new Regex("(\\s+)|('+)|(\"+)|(\\[+)|(\\]+)|(\\-+)");
                return spaceReplacer.Replace(name, "_");
            }


            internal DbCommand CreateUpsertCommand(int userId, IDictionary<string, object> extendedProperties)
            {
                // Builds one batch that updates the employee's row in
                // tblEmployeeExtendedProperties if it exists and inserts it otherwise. Keys that
                // TryGetColumn does not find in the cached schema are skipped. Column names are
                // written in square brackets, and parameter names come from SafeVariableName.
                var sbAll = new System.Text.StringBuilder();

                var sbInsFields = new System.Text.StringBuilder();
                var sbInsValues = new System.Text.StringBuilder();
                var sbUpdSet = new System.Text.StringBuilder();

                var paramList = new List<DbParameter>();
                // The @fldEmployeeId parameter is always added because the IF EXISTS test, the
                // WHERE clause and the VALUES list all reference it.
                paramList.Add(provider.Provider.CreateInParameter("fldEmployeeId", DbType.Int32, userId));

                // The IF EXISTS line comes first. The two branch bodies are appended after the
                // loop, once it is known whether any column matched.
                sbAll.AppendLine("IF EXISTS (SELECT TOP 1 fldEmployeeId FROM tblEmployeeExtendedProperties WHERE fldEmployeeId = @fldEmployeeId)");
                // With an empty dictionary none of the clause builders is touched, and both
                // branches fall back to PRINT.
                if (extendedProperties.Count > 0)
                {
                    // The first matching column writes the UPDATE, SET, INSERT and VALUES heads;
                    // later columns only prepend separators. For example, {"Cost Center": 12,
                    // "Unknown": 1} with only Cost Center in the schema yields SET [Cost Center] =
                    // @Cost_Center and INSERT tblEmployeeExtendedProperties(fldEmployeeId, [Cost
                    // Center])VALUES(@fldEmployeeId, @Cost_Center).
                    bool firstUpdateColumn = true;
                    foreach (var propVal in extendedProperties)
                    {
                        DbTableColumn tableColumn;
                        if (tblEmployeeExtendedPropertiesTableSchema.TryGetColumn(propVal.Key, out tableColumn))
                        {
                            if (!firstUpdateColumn)
                            {
                                // AppendLine puts each later SET assignment on its own line after
                                // the comma, while the INSERT column and value lists stay on one
                                // line.
                                sbUpdSet.AppendLine(",");
                                sbInsFields.Append(", ");
                                sbInsValues.Append(", ");
                            }
                            else
                            {
                                sbUpdSet.AppendLine("UPDATE tblEmployeeExtendedProperties");
                                sbInsFields.Append("INSERT tblEmployeeExtendedProperties(fldEmployeeId, ");
                                sbInsValues.Append("VALUES(@fldEmployeeId, ");
                                sbUpdSet.Append("SET ");
                                firstUpdateColumn = false;
                            }
                            // The parameter type comes from the column's DbType in the cached
                            // schema, not from the runtime type of the supplied value.
                            paramList.Add(provider.Provider.CreateInParameter(SafeVariableName(tableColumn.ColumnName), tableColumn.DbType, propVal.Value));
                            sbUpdSet.Append("[" + tableColumn.ColumnName + "] = @" + SafeVariableName(tableColumn.ColumnName));
                            sbInsFields.Append("[" + tableColumn.ColumnName + "]");
                            sbInsValues.Append("@" + SafeVariableName(tableColumn.ColumnName));
                        }
                    }
                    // Both heads are written by the same first match, so this check and the next
                    // are either both true or both false. They stay false only when no key matched
                    // a column.
                    if (sbUpdSet.Length > 0)
                    {
                        sbUpdSet.Append("\nWHERE fldEmployeeId = @fldEmployeeId");
                    }
                    if (sbInsFields.Length > 0)
                    {
                        // Closes the column list and appends the VALUES clause right after it, so
                        // sbInsFields now holds the complete INSERT statement.
                        sbInsFields.Append(")");
                        sbInsValues.Append(")");
                        sbInsFields.Append(sbInsValues.ToString());
                    }

                }

                // The existing-row branch gets the UPDATE if one was built, otherwise a PRINT
                // placeholder.
                sbAll.AppendLine("BEGIN");
                if (sbUpdSet.Length > 0)
                {
                    sbAll.Append(sbUpdSet.ToString());
                }
                else
                {
                    sbAll.AppendLine("PRINT 0"); // So that SqlCommand.ExecuteNonQuery will give a better return value in the "useless" case
                }
                // The leading newline separates END from the WHERE line of the UPDATE. The string
                // then opens the ELSE branch that inserts a new row.
                sbAll.AppendLine("\nEND\nELSE\nBEGIN");
                if (sbInsFields.Length > 0)
                {
                    sbAll.AppendLine(sbInsFields.ToString());
                }
                else
                {
                    sbAll.AppendLine("PRINT 1"); // So that SqlCommand.ExecuteNonQuery will give a better return value in the "useless" case
                }
                sbAll.AppendLine("END");

                // The command is returned unexecuted. CreateUser and UpdateUser run it with
                // ExecuteNonQuery after their stored procedure has finished.
                return provider.Provider.CreateSqlStringCommand(sbAll.ToString(), paramList.ToArray());
            }

            internal void OnUserTableChanged()
            {
                // Clearing the cached text makes the next SelectCommandText read recompute both
                // field lists from the schemas.
                selectSqlString = null;

                // Only tblEmployees is re-read here, and without the suppressed transaction scope
                // the constructor uses. The cached tblEmployeeExtendedProperties schema is left as
                // it was.
                tblEmployeesTableSchema = provider.GetTableSchema("tblEmployees");
            }

            private void EnsureSelectCommandText()
            {
                if (selectSqlString == null)
                {
                    // Except uses default, case-sensitive string equality and also drops duplicate
                    // names. A tblEmployees column therefore counts as read-only unless its name
                    // matches a known field exactly.
                    userReadOnlyFields = tblEmployeesTableSchema.Columns.Select(c => c.ColumnName).Except(groupKnownFields).ToArray();
                    extendedPropFields = tblEmployeeExtendedPropertiesTableSchema.Columns.Select(c => c.ColumnName).Except(new string[] { "fldEmployeeId" }).ToArray();

                    // Each list becomes one SELECT filtered by @fldEmployeeId with bracketed
                    // column names. An empty list becomes SELECT NULL, so the batch still yields
                    // two result sets in a fixed order. For example, an extra column Badge and
                    // extended columns fldEmployeeId and Floor give SELECT [Badge] FROM
                    // tblEmployees ...; SELECT [Floor] FROM tblEmployeeExtendedProperties ....
                    selectSqlString = string.Format(@"SELECT {0} FROM tblEmployees WHERE fldEmployeeId = @fldEmployeeId;
                          SELECT {1} FROM tblEmployeeExtendedProperties WHERE fldEmployeeId = @fldEmployeeId;",
                    userReadOnlyFields.Length == 0 ? "NULL" : string.Join(", ", userReadOnlyFields.Select(urf => "[" + urf + "]")),
                    extendedPropFields.Length == 0 ? "NULL" : string.Join(", ", extendedPropFields.Select(epf => "[" + epf + "]")));
                }
            }
        }

        /// <summary>
        /// Adds the user through spObs_CreateUser, which checks the licensed numbers of users and
        /// developers as spObs_UpdateUser does and returns the Status and the new UserId. The
        /// extended properties are written afterwards, as for groups.
        /// </summary>
        internal override User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password, UserPasswordFormat passwordFormat, string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties, out MemberUpdateStatus status)
        {
            // Failed and id 0 are kept when the procedure returns no row, and either one leads to
            // the null return below.
            status = MemberUpdateStatus.Failed;
            int userId = 0;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_CreateUser");
            command.AddInParameter("EmpName", DbType.String, firstName);
            command.AddInParameter("EmpLastName", DbType.String, lastName);
            command.AddInParameter("EmpUseName", DbType.String, useName);
            command.AddInParameter("Email", DbType.String, email);
            command.AddInParameter("Domain", DbType.String, domain);
            command.AddInParameter("Password", DbType.String, password);
            command.AddInParameter("PasswordFormat", DbType.Int32, (int)passwordFormat);
            command.AddInParameter("Language", DbType.String, language);
            // A null time zone id is sent as an empty string rather than as a null parameter
            // value.
            command.AddInParameter("TimeZoneId", DbType.String, timeZoneId ?? string.Empty);
            command.AddInParameter("OrganizationRoleId", DbType.Int32, organizationRoleId);
            command.AddInParameter("GlobalAdmin", DbType.Boolean, isGlobalAdmin);
            command.AddInParameter("Developer", DbType.Boolean, isDeveloper);
            command.AddInParameter("Active", DbType.Boolean, isActive);
            command.AddInParameter("Calendar", DbType.Guid, calendarId);
            // The licence ceilings are sent to the procedure with each create. When the licence
            // gives no figure, GetLicensedNumber supplies int.MaxValue.
            command.AddInParameter("MaxNumOfUsers", DbType.Int32, GetLicensedNumber("users"));
            command.AddInParameter("MaxNumOfDevelopers", DbType.Int32, GetLicensedNumber("developers"));
            command.AddInParameter("startPage", DbType.Int32, startPageId);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                {
                    // Status and UserId are read from the first row only.
                    status = reader.Get<MemberUpdateStatus>("Status");
                    userId = reader.Get<int>("UserId");
                }
            }

            // Any status other than Success, or Success with id 0, returns null here, and no
            // extended properties are written. The out parameter still carries the procedure's
            // status for the caller.
            if (status != MemberUpdateStatus.Success || userId == 0)
                return null;

            // Runs as a separate command once the user row exists, so the new id can key the
            // extended-properties row.
            if (extendedProperties != null && extendedProperties.Count > 0)
            {
                var upsertCommand = UserTableHelper.CreateUpsertCommand(userId, extendedProperties);
                Provider.ExecuteNonQuery(upsertCommand);
            }

            // Re-reads the user through GetUserByUserId rather than building the object locally,
            // so the result reflects what was stored. It is null if that read returns no row.
            return GetUserByUserId(userId);
        }

        /// <summary>
        /// The licensed number of the constraint, or int.MaxValue (no limit) when the licence does
        /// not give one, as in UpdateUser.
        /// </summary>
        private static int GetLicensedNumber(string constraint)
        {
            // TryParse leaves number at 0 when the text is not an integer. A missing licence
            // context, a missing key and an unparseable value therefore all end at the same
            // fallback.
            int number = 0;
            if (WorkflowRuntimeEnvironment.LicenseContext != null)
            {
                IDictionary constraints = WorkflowRuntimeEnvironment.LicenseContext.Constraints;
                if (constraints.Contains(constraint))
                {
                    // Example: a constraint value of "25" gives 25, while "unlimited" fails to
                    // parse and gives 0.
                    int.TryParse(constraints[constraint].ToString(), out number);
                }
            }
            // Zero means no limit, so a configured 0 also becomes int.MaxValue. A negative value
            // such as -3 is returned unchanged.
            return number == 0 ? int.MaxValue : number;
        }

        internal override MemberUpdateStatus UpdateUser(User user)
        {
            // Writes the core user fields through spObs_UpdateUser, then upserts any extended
            // properties. The result is the procedure's Status, or Failed when no row comes back.
            MemberUpdateStatus status = MemberUpdateStatus.Failed;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_UpdateUser");
            command.AddInParameter("EmpId", DbType.String, user.UserId);
            command.AddInParameter("EmpName", DbType.String, user.FirstName);
            command.AddInParameter("EmpLastName", DbType.String, user.LastName);
            command.AddInParameter("EmpUseName", DbType.String, user.UserName);
            command.AddInParameter("Email", DbType.String, user.Email);
            command.AddInParameter("Domain", DbType.String, user.Domain);
            // user.Culture is read without a null check, so it must be set. TimeZone may be null
            // and is then sent as an empty string.
            command.AddInParameter("Language", DbType.String, user.Culture.Name);
            command.AddInParameter("TimeZoneId", DbType.String, user.TimeZone == null ? string.Empty : user.TimeZone.Id);
            command.AddInParameter("Title", DbType.Int32, user.Title);
            command.AddInParameter("Calendar", DbType.Guid, user.CalendarId);
            command.AddInParameter("GlobalAdmin", DbType.Boolean, user.IsAdministrator);
            command.AddInParameter("Active", DbType.Boolean, user.IsActive);
            // The same rule as GetLicensedNumber, written inline: a missing context or key, an
            // unparseable value, or 0 all become int.MaxValue below.
            var users = 0;
            var developers = 0;
            if (WorkflowRuntimeEnvironment.LicenseContext != null)
            {
                IDictionary constraints = WorkflowRuntimeEnvironment.LicenseContext.Constraints;
                if (constraints.Contains("users"))
                {
                    int.TryParse(constraints["users"].ToString(), out users);
                }
                if (constraints.Contains("developers"))
                {
                    int.TryParse(constraints["developers"].ToString(), out developers);
                }
            }
            command.AddInParameter("MaxNumOfUsers", DbType.Int32, users == 0 ? int.MaxValue : users);
            command.AddInParameter("MaxNumOfDevelopers", DbType.Int32, developers == 0 ? int.MaxValue : developers);
            // user.UserPreferences is dereferenced without a check, so it must be non-null when
            // UpdateUser is called.
            command.AddInParameter("startPage", DbType.Int32, user.UserPreferences.StartPageId);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                {
                    status = reader.Get<MemberUpdateStatus>("Status");
                }
            }

            // This step does not depend on the returned status, so extended properties are written
            // whether or not the status is Success.
            if (user.ExtendedProperties != null && user.ExtendedProperties.Count > 0)
            {
                var upsertCommand = UserTableHelper.CreateUpsertCommand(user.UserId, user.ExtendedProperties);
                Provider.ExecuteNonQuery(upsertCommand);
            }

            return status;
        }

        internal override bool DeleteUser(int userId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
               "spObs_DeleteUser");
            command.AddInParameter("@UserId", DbType.Int32, userId);

            // True when ExecuteNonQuery reports at least one affected row. A procedure that
            // affects nothing, or reports no row count, gives false.
            return Provider.ExecuteNonQuery(command) > 0;
        }

        internal override bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData)
        {
            // organizationRoleId travels as @EmpTitle. isAdmin and preserveData go straight to
            // spObs_AddUserToGroup, and the first row's Status is the result.
            bool added = false;
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_AddUserToGroup");
            command.AddInParameter("@UserId", DbType.Int32, userId);
            command.AddInParameter("@GroupId", DbType.Int32, groupId);
            command.AddInParameter("@isAdmin", DbType.Boolean, isAdmin);
            command.AddInParameter("@EmpTitle", DbType.Int32, organizationRoleId);
            command.AddInParameter("@PreserveData", DbType.Boolean, preserveData);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    added = reader.Get<bool>("Status");
            }
            return added;
        }

        internal override bool RemoveUserFromGroup(int userId, int groupId)
        {
            // Returns the Status of spObs_RemoveUserFromGroup, or false when it returns no row.
            bool removed = false;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_RemoveUserFromGroup");
            command.AddInParameter("@UserId", DbType.Int32, userId);
            command.AddInParameter("@GroupId", DbType.Int32, groupId);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    removed = reader.Get<bool>("Status");
            }
            return removed;
        }

        internal override bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin)
        {
            // Moves the user from fromGroupId to toGroupId in one procedure call, setting the role
            // (as @EmpTitle) and admin flag for the new group. The result is the Status flag.
            bool moved = false;
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_MoveUserToGroup");
            command.AddInParameter("@UserId", DbType.Int32, userId);
            command.AddInParameter("@FromGroupId", DbType.Int32, fromGroupId);
            command.AddInParameter("@ToGroupId", DbType.Int32, toGroupId);
            command.AddInParameter("@isAdmin", DbType.Boolean, isAdmin);
            command.AddInParameter("@EmpTitle", DbType.Int32, organizationRoleId);
            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    moved = reader.Get<bool>("Status");
            }
            return moved;
        }

        internal override void SetUserPreferences(int userId, UserPreferences userPreferences)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_SetUserPreferences");
            // The size argument 4 is the byte width of an Int32. Only StartPageId of the
            // preferences is stored here.
            command.AddInParameter("UserId", DbType.Int32, 4, userId);
            command.AddInParameter("StartPageId", DbType.Int32, 4, userPreferences.StartPageId);

            Provider.ExecuteNonQuery(command);
        }

        internal override void SetUserPassword(int userId, string password, UserPasswordFormat passwordFormat)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_SetUserPassword");
            // The password is sent exactly as given, together with its format number; this method
            // does not transform it.
            command.AddInParameter("UserId", DbType.Int32, userId);
            command.AddInParameter("Password", DbType.String, password);
            command.AddInParameter("PasswordFormat", DbType.Int32, (int)passwordFormat);

            Provider.ExecuteNonQuery(command);
        }

        internal override void UpdateUserGMT(int userId, double userGMT)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_UpdateUserGMT");
            command.AddInParameter("@userId", DbType.Int32, userId);
            // The offset is sent as a double, so fractional offsets such as 5.5 reach the
            // procedure intact.
            command.AddInParameter("@userGMT", DbType.Double, userGMT);

            Provider.ExecuteNonQuery(command);
        }

        internal override MemberUpdateStatus SetGlobalAdministrator(int userId, bool isGlobalAdmin)
        {
            // Only the developer ceiling is sent, using the same
            // missing-or-zero-means-int.MaxValue rule as GetLicensedNumber. The procedure's Status
            // tells whether the change went through, and it is Failed when no row is returned.
            MemberUpdateStatus status = MemberUpdateStatus.Failed;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_SetUserGlobalAdministrator");
            command.AddInParameter("@userId", DbType.Int32, userId);
            command.AddInParameter("@isGlobalAdmin", DbType.Boolean, isGlobalAdmin);
            var developers = 0;
            if (WorkflowRuntimeEnvironment.LicenseContext != null)
            {
                IDictionary constraints = WorkflowRuntimeEnvironment.LicenseContext.Constraints;
                if (constraints.Contains("developers"))
                {
                    int.TryParse(constraints["developers"].ToString(), out developers);
                }
            }
            command.AddInParameter("MaxNumOfDevelopers", DbType.Int32, developers == 0 ? int.MaxValue : developers);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    status = reader.Get<MemberUpdateStatus>("Status");
            }

            return status;
        }

        internal override MemberUpdateStatus SetDeveloper(int userId, bool isDeveloper)
        {
            // Mirrors SetGlobalAdministrator for the developer flag, with the same developer
            // ceiling and the same Failed default.
            MemberUpdateStatus status = MemberUpdateStatus.Failed;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_SetUserDeveloper");
            command.AddInParameter("@userId", DbType.Int32, userId);
            command.AddInParameter("@isDeveloper", DbType.Boolean, isDeveloper);
            var developers = 0;
            if (WorkflowRuntimeEnvironment.LicenseContext != null)
            {
                IDictionary constraints = WorkflowRuntimeEnvironment.LicenseContext.Constraints;
                if (constraints.Contains("developers"))
                {
                    int.TryParse(constraints["developers"].ToString(), out developers);
                }
            }
            command.AddInParameter("MaxNumOfDevelopers", DbType.Int32, developers == 0 ? int.MaxValue : developers);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    status = reader.Get<MemberUpdateStatus>("Status");
            }

            return status;
        }

        internal override User GetUserByUserId(int userId)
        {
            // Returns null when no user has the id. Only the first row is mapped through
            // CreateUserFromReader.
            User user = null;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetUserInfoByUserId");
            command.AddInParameter("UserId", DbType.Int32, 4, userId);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    user = CreateUserFromReader(reader);
            }

            return user;
        }

        internal override UserPreferences GetUserPreferences(int userId)
        {
            // Returns null when spObs_GetUserPreferences yields no row; otherwise it maps the
            // first row with CreateUserPreferencesFromReader.
            UserPreferences preferences = null;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_GetUserPreferences");
            command.AddInParameter("UserId", DbType.Int32, 4, userId);
            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    preferences = CreateUserPreferencesFromReader(reader);
            }

            return preferences;
        }

        internal override IEnumerable<int> GetUsersOfOUManager(int userId)
        {
            // Returns plain ids from the fldEmpId column, one per row, rather than User objects.
            List<int> users = new List<int>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "SPObs_GetUsersOfOUManager");
            command.AddInParameter("@userId", DbType.Int32, userId);
            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                    users.Add(reader.Get<int>("fldEmpId"));
            }

            return users;
        }

        internal override IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter)
        {
            // The filter enum is sent as a single byte, so its values must fit in 0 to 255. The
            // display name goes to the procedure unchanged, whereas GetGroupsByGroupName first
            // runs its name through DbUtil.SafeSqlLikeClauseLiteral.
            var users = new List<User>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_GetUsersByDisplayName");
            command.AddInParameter("DisplayName", DbType.String, displayName);
            command.AddInParameter("searchFilter", DbType.Byte, filter);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    users.Add(CreateUserFromReader(reader));
                }
            }

            return users;
        }

        internal override IEnumerable<User> GetAdminsInGroup(int groupId)
        {
            // The group id is sent as OrgId. Each returned row becomes a User through
            // CreateUserFromReader.
            var users = new List<User>();

            DbCommand command = Provider.CreateCommandByCommandType(
                                                               CommandType.StoredProcedure,
                                                               "spObs_GetAdminsInGroup");
            command.AddInParameter("OrgId", DbType.Int32, groupId);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                    users.Add(CreateUserFromReader(reader));
            }

            return users;
        }

        internal override IEnumerable<User> GetUsersInRole(int groupId, int roleId)
        {
            // Users holding roleId in groupId. As elsewhere, the group travels as OrgId.
            var users = new List<User>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetUsersInRole");
            command.AddInParameter("OrgId", DbType.Int32, groupId);
            command.AddInParameter("RoleId", DbType.Int32, roleId);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                    users.Add(CreateUserFromReader(reader));
            }

            return users;
        }
        internal override IEnumerable<User> GetUsersByUserName(string userName)
        {
            // Several users can share a user name, so a list is returned, and it is empty when
            // nobody matches.
            var users = new List<User>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_GetUsersByUserName");
            command.AddInParameter("userName", DbType.String, userName);
            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    users.Add(CreateUserFromReader(reader));
                }
            }
            return users;
        }

        internal override IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName)
        {
            // active is fixed to true, so only active accounts are matched on the user name and
            // domain pair.
            var users = new List<User>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                                   "spObs_GetUserInfoByDomainAccount");
            command.AddInParameter("userName", DbType.String, userName);
            command.AddInParameter("domainName", DbType.String, domainName);
            command.AddInParameter("active", DbType.Boolean, true);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                    users.Add(CreateUserFromReader(reader));
            }
            return users;
        }

        internal override IEnumerable<User> GetUsersByEmail(string email)
        {
            // Also fixed to active accounts. Every active user with the address is returned.
            List<User> users = new List<User>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                   "spObs_GetUserInfoByEmail");
            command.AddInParameter("email", DbType.String, email);
            command.AddInParameter("active", DbType.Boolean, true);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                    users.Add(CreateUserFromReader(reader));
            }

            return users;
        }

        internal override bool IsUserGroupManager(int userId)
        {
            // Asks whether the user manages any group at all; the overload below narrows the check
            // to one group. Both rely on the bool-cast rule described at IsExistsUsersWithoutRole.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                 "spObs_GetIsUserGroupManagerOfAnyGroup");
            command.AddInParameter("userId", DbType.Int32, userId);

            return (bool)Provider.ExecuteScalar(command);
        }

        internal override bool IsUserGroupManager(int userId, int groupId)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                 "spObs_GetIsUserGroupManagerOfGroup");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("groupId", DbType.Int32, groupId);

            return (bool)Provider.ExecuteScalar(command);
        }

        internal override ObsImage GetUserPicture(int userId)
        {
            // Returns null when the user has no picture row. Otherwise it builds an ObsImage from
            // six columns, with fldContent read as the whole byte array.
            ObsImage image = null;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetUserPicture");
            command.AddInParameter("userId", DbType.Int32, userId);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                if (reader.Read())
                {
                    Guid id = reader.Get<Guid>("fldId");
                    string name = reader.Get<string>("fldFileName");
                    string contentType = reader.Get<string>("fldContentType");
                    int contentLength = reader.Get<int>("fldContentLength");
                    byte[] content = reader.Get<byte[]>("fldContent");
                    DateTime updatedAt = reader.Get<DateTime>("fldUpdatedAt");

                    image = new ObsImage(id, name, contentType, contentLength, content, updatedAt);
                }
            }
            return image;
        }

        internal override DateTime GetUserPictureUpdatedAt(int userId)
        {
            // DateTime.MinValue marks a user with no picture row, so callers can compare
            // timestamps without a null check.
            DateTime updated = DateTime.MinValue;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetUserPictureUpdatedAt");
            command.AddInParameter("userId", DbType.Int32, userId);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                if (reader.Read())
                    updated = reader.Get<DateTime>("fldUpdatedAt");
            }
            return updated;
        }

        internal override void SetUserPicture(int userId, ObsImage image)
        {
            // image must be non-null because its members are read directly. The stored update time
            // is not sent from here.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_SetUserPicture");
            command.AddInParameter("id", DbType.Guid, image.Id);
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("fileName", DbType.String, image.Name);
            command.AddInParameter("contentType", DbType.String, image.ContentType);
            command.AddInParameter("contentLength", DbType.String, image.ContentLength);
            command.AddInParameter("content", DbType.Binary, image.Content);

            Provider.ExecuteNonQuery(command);
        }

        internal override void SetUserCulture(int userId, string culture)
        {
            // Sends the culture name string as given to spObs_SetUserCulture.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_SetUserCulture");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("culture", DbType.String, culture);

            Provider.ExecuteNonQuery(command);
        }

        internal override void SetUserProfileSettings(int userId, string key, string value)
        {
            // Stores one string value for a user and key. GetUserProfileSettings reads it back and
            // RemoveUserProfileSettings deletes it.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_SetUserProfileSettings");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("key", DbType.String, key);
            command.AddInParameter("value", DbType.String, value);

            Provider.ExecuteNonQuery(command);
        }

        internal override string GetUserProfileSettings(int userId, string key)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_GetUserProfileSettings");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("key", DbType.String, key);
            // The cast succeeds for a string or a null result and throws for any other type,
            // including DBNull.
            return (string)Provider.ExecuteScalar(command);
        }

        internal override void RemoveUserProfileSettings(int userId, string key)
        {
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spObs_RemoveUserProfileSettings");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("key", DbType.String, key);
            // ExecuteScalar is used only to run the procedure; whatever value it returns is
            // discarded.
            Provider.ExecuteScalar(command);
        }

        internal override void RemoveUserPicture(int userId)
        {
            // Deletes the user's picture, after which GetUserPicture gives null and
            // GetUserPictureUpdatedAt gives DateTime.MinValue.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_RemoveUserPicture");
            command.AddInParameter("userId", DbType.Int32, userId);

            Provider.ExecuteNonQuery(command);
        }

        #region Role Assignments

        internal override void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments)
        {
            // Sends one user's role assignments in one group through the [dbo].[RoleAssignments]
            // table type, with groupId and userId also passed as scalar parameters.
            DataTable employeeGroupRolesTable = new DataTable("RoleAssignments");
            employeeGroupRolesTable.Columns.Add(new DataColumn("fldOrgId", typeof(int)));
            employeeGroupRolesTable.Columns.Add(new DataColumn("fldEmployeeId", typeof(int)));
            employeeGroupRolesTable.Columns.Add(new DataColumn("fldTitleId", typeof(int)));

            // Every assignment must belong to userId. The first mismatch throws ArgumentException
            // before anything reaches the database, and the rows built so far are dropped with the
            // table. An empty sequence passes the check and sends an empty table.
            foreach (RoleAssignment roleAssignment in roleAssignments)
            {
                if (roleAssignment.UserId == userId)
                {
                    DataRow row = employeeGroupRolesTable.NewRow();
                    row["fldOrgId"] = groupId;
                    row["fldEmployeeId"] = roleAssignment.UserId;
                    row["fldTitleId"] = roleAssignment.TitleId;
                    employeeGroupRolesTable.Rows.Add(row);
                }
                else
                {
                    throw new System.ArgumentException("Argument roleAssignments contains role of user which id is not equal to userId argument");
                }
            }

            // Built the same way as in AddRoleAssigmentsToGroup, including the assumption that the
            // command is a SQL Server command.
            var param = new System.Data.SqlClient.SqlParameter("@roleAssignments", SqlDbType.Structured);
            param.Value = employeeGroupRolesTable;
            param.TypeName = "[dbo].[RoleAssignments]";

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_UpdateEmployeeRolesInGroup");
            command.AddInParameter("@groupId", DbType.Int32, groupId);
            command.AddInParameter("@userId", DbType.Int32, userId);
            command.Parameters.Add(param);
            Provider.ExecuteNonQuery(command);
        }

        internal override void AddUserRoleToGroup(int groupId, int userId, int roleId)
        {
            // Single-assignment form of the table-valued updates above. It passes the group, user
            // and role ids and ignores the result.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_AddEmployeeRoleToGroup");
            command.AddInParameter("@groupId", DbType.Int32, groupId);
            command.AddInParameter("@userId", DbType.Int32, userId);
            command.AddInParameter("@roleId", DbType.Int32, roleId);
            Provider.ExecuteNonQuery(command);
        }

        internal override void DeleteUserRoleFromGroup(int groupId, int userId, int roleId)
        {
            // Removes one role assignment identified by group, user and role ids. The row count is
            // not checked.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_DeleteEmployeeRoleFromGroup");
            command.AddInParameter("@groupId", DbType.Int32, groupId);
            command.AddInParameter("@userId", DbType.Int32, userId);
            command.AddInParameter("@roleId", DbType.Int32, roleId);
            Provider.ExecuteNonQuery(command);
        }

        #endregion

        internal override void SetUserAsGroupManager(int groupId, int userId)
        {
            // Marks the user as manager of the group; nothing is returned, so success is not
            // reported to the caller.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_SetUserAsGroupManager");
            command.AddInParameter("@groupId", DbType.Int32, groupId);
            command.AddInParameter("@userId", DbType.Int32, userId);
            Provider.ExecuteNonQuery(command);
        }

        internal override void RevokeUserAsGroupManager(int groupId, int userId)
        {
            // Counterpart of SetUserAsGroupManager, with the same parameters and the same lack of
            // a result.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_RevokeUserAsGroupManager");
            command.AddInParameter("@groupId", DbType.Int32, groupId);
            command.AddInParameter("@userId", DbType.Int32, userId);
            Provider.ExecuteNonQuery(command);
        }

        internal override bool IsUserInRoleInGroup(int groupId, int userId, string name)
        {
            // The role is matched by name, not id, and the answer follows the bool-cast rule of
            // the other scalar checks.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_IsUserInRoleInGroup");
            command.AddInParameter("groupId", DbType.Int32, groupId);
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("name", DbType.String, name);

            return (bool)Provider.ExecuteScalar(command);
        }

        internal override bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName)
        {
            // Adds rootGroupId to the role-by-name check; how the three ids combine is decided
            // inside spObs_IsUserInRoleForSolutionAndGroup.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_IsUserInRoleForSolutionAndGroup");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("groupId", DbType.Int32, groupId);
            command.AddInParameter("rootGroupId", DbType.Int32, rootGroupId);
            command.AddInParameter("roleName", DbType.String, roleName);

            return (bool)Provider.ExecuteScalar(command);
        }

        internal override bool IsUserInRoleInObsSubTree(int groupId, int userId, string name)
        {
            // Checks the role by name within the subtree below groupId rather than in that group
            // alone.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_IsUserInRoleInObsSubTree");
            command.AddInParameter("groupId", DbType.Int32, groupId);
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("name", DbType.String, name);

            return (bool)Provider.ExecuteScalar(command);
        }

        internal override bool IsUserMemberInObsSubTree(int groupId, int userId)
        {
            // Membership check over the subtree below groupId, with no role involved.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_IsUserMemberInObsSubTree");
            command.AddInParameter("groupId", DbType.Int32, groupId);
            command.AddInParameter("userId", DbType.Int32, userId);

            return (bool)Provider.ExecuteScalar(command);
        }

        internal override IDictionary<string, object> GetUserExtendedProperties(int userId)
        {
            // Reading SelectCommandText is what fills the helper's field lists that
            // CreateUserExtendedPropertiesFromReader then walks, so this order must stay. One
            // @fldEmployeeId parameter feeds both SELECT statements of the batch.
            DbCommand command = Provider.CreateSqlStringCommand(UserTableHelper.SelectCommandText);
            command.AddInParameter("@fldEmployeeId", DbType.Int32, 4, userId);

            using (var reader = Provider.ExecuteReader(command))
            {
                return CreateUserExtendedPropertiesFromReader(reader);
            }
        }

        internal override void UserSchemaChanged()
        {
            // Call after the columns of tblEmployees change. The cached select and the read-only
            // list are rebuilt on next use. If the helper does not exist yet, this call creates
            // it.
            UserTableHelper.OnUserTableChanged();
        }

        private IDictionary<string, object> CreateUserExtendedPropertiesFromReader(IDataReader reader)
        {
            // Merges the two result sets into one case-insensitive dictionary: first the read-only
            // tblEmployees columns, then the extended columns. NULL columns arrive as whatever the
            // reader indexer returns for them, DBNull.Value for ADO.NET readers.
            IDictionary<string, object> props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            // If the employee row is missing the read-only entries are skipped. The same applies
            // to extended entries when the employee has no extended row.
            if (reader.Read())
            {
                for (int i = 0; i < UserTableHelper.UserReadonlyFields.Count; i++)
                {
                    props[UserTableHelper.UserReadonlyFields[i]] = reader[UserTableHelper.UserReadonlyFields[i]];
                }
            }

            // NextResult moves to the second SELECT and is checked before Read. A name present in
            // both lists would keep the second set's value.
            if (reader.NextResult() && reader.Read())
            {
                for (int i = 0; i < UserTableHelper.ExtendedPropertiesFields.Count; i++)
                {
                    props[UserTableHelper.ExtendedPropertiesFields[i]] = reader[UserTableHelper.ExtendedPropertiesFields[i]];
                }
            }

            return props;
        }



        #endregion

        #region Group

        /// <summary>
        /// Set on first use by GroupTableHelper and kept for the provider's lifetime.
        /// </summary>
        GroupExtendedPropertiesHelper groupTableHelper;

        /// <summary>
        /// Lazy accessor; the first access runs the two tblOrganization schema queries in the
        /// helper constructor.
        /// </summary>
        private GroupExtendedPropertiesHelper GroupTableHelper
        {
            get
            {
                if (groupTableHelper == null)
                {
                    groupTableHelper = new GroupExtendedPropertiesHelper(this);
                }
                return groupTableHelper;
            }
        }

        private class GroupExtendedPropertiesHelper
        {
            // The fields in tblOrganization that we already know about
            private static readonly string[] groupKnownFields = new string[] {
                "fldId"
                , "fldLevel"
                , "fldNumber"
                , "fldName"
                , "fldParent"
                , "fldIcon"
                , "fldRem"
                , "fldLevelId"
                , "fldProperty1"
                , "fldProperty2"
                , "fldProperty3"
                , "fldProperty4"
                , "fldProperty5"
                , "fldEmployeeId"
                , "fldCalendarId"
                , "fldPathCode"
                , "fldPath"
                , "fldBulletinDefaultView"
                , "fldChildren"
                , "fldFrontPath"
                , "fldDepartment"
                , "fldMailbox"
                , "fldInheritPermsFromParent"
                , "fldIsFromAd"
                , "fldIsAdGroup"
                , "fldAdFilterId"
                , "fldNumberPath"
                , "whenChanged"
            };

            /// <summary>
            /// Back-reference for GetTableSchema and Provider's command factories.
            /// </summary>
            private readonly SqlObsDataProvider provider;

            /// <summary>
            /// Cached schemas. OnGroupTableChanged re-reads only tblOrganization.
            /// </summary>
            private DbTableSchema tblOrganizationTableSchema;
            private DbTableSchema tblOrganizationExtendedPropertiesTableSchema;

            /// <summary>
            /// Null means the select text and both field arrays below must be rebuilt. The arrays
            /// are null until the first build.
            /// </summary>
            private string selectSqlString;
            private string[] groupReadOnlyFields;
            private string[] extendedPropFields;

            /// <summary>
            /// Reads both schemas immediately, so both tables must exist when GroupTableHelper is
            /// first used.
            /// </summary>
            internal GroupExtendedPropertiesHelper(SqlObsDataProvider provider)
            {
                this.provider = provider;
                // Empty new transaction scope because we don't want this to get rolled back later.
                using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
                {
                    tblOrganizationTableSchema = provider.GetTableSchema("tblOrganization");
                    tblOrganizationExtendedPropertiesTableSchema = provider.GetTableSchema("tblOrganizationExtendedProperties");
                }
            }

            /// <summary>
            /// Rebuilds after construction or OnGroupTableChanged, otherwise returns the cached
            /// text.
            /// </summary>
            internal string SelectCommandText
            {
                get
                {
                    EnsureSelectCommandText();
                    return selectSqlString;
                }
            }

            /// <summary>
            /// Fresh read-only copy per call. SelectCommandText must have been read first, or the
            /// array is still null.
            /// </summary>
            internal IList<string> GroupReadonlyFields
            {
                get { return groupReadOnlyFields.ToList().AsReadOnly(); }
            }

            /// <summary>
            /// tblOrganizationExtendedProperties columns except fldId, copied on each call.
            /// </summary>
            internal IList<string> ExtendedPropertiesFields
            {
                get { return extendedPropFields.ToList().AsReadOnly(); }
            }

            internal DbCommand CreateUpsertCommand(int groupId, IDictionary<string, object> extendedProperties)
            {
                // Builds IF EXISTS ... BEGIN UPDATE ... END ELSE BEGIN INSERT ... END for one
                // group. Column names are used directly as identifiers and parameter names, so
                // they must be valid unbracketed identifiers. For example, {"Region": "North"}
                // gives SET Region = @Region WHERE fldId = @fldId, or INSERT
                // tblOrganizationExtendedProperties(fldId, Region)VALUES(@fldId, @Region).
                var sbAll = new System.Text.StringBuilder();

                var sbInsFields = new System.Text.StringBuilder();
                var sbInsValues = new System.Text.StringBuilder();
                var sbUpdSet = new System.Text.StringBuilder();

                var paramList = new List<DbParameter>();
                paramList.Add(provider.Provider.CreateInParameter("fldId", DbType.Int32, groupId));

                sbAll.AppendLine("IF EXISTS (SELECT TOP 1 fldId FROM tblOrganizationExtendedProperties WHERE fldId = @fldId)");
                // The UPDATE, INSERT and VALUES heads are written before the loop, unlike the user
                // helper, and are simply unused if no column matches.
                sbUpdSet.AppendLine("UPDATE tblOrganizationExtendedProperties");
                sbInsFields.Append("INSERT tblOrganizationExtendedProperties(fldId, ");
                sbInsValues.Append("VALUES(@fldId, ");
                bool firstUpdateColumn = true;
                foreach (var propVal in extendedProperties)
                {
                    DbTableColumn tableColumn;
                    if (tblOrganizationExtendedPropertiesTableSchema.TryGetColumn(propVal.Key, out tableColumn))
                    {
                        if (!firstUpdateColumn)
                        {
                            sbUpdSet.AppendLine(",");
                            sbInsFields.Append(", ");
                            sbInsValues.Append(", ");
                        }
                        else
                        {
                            // SET is added only for the first matching column; later columns are
                            // joined by a comma and a line break.
                            sbUpdSet.Append("SET ");
                            firstUpdateColumn = false;
                        }
                        // Each value is typed by the schema column's DbType, and the parameter
                        // takes the column name unchanged.
                        paramList.Add(provider.Provider.CreateInParameter(tableColumn.ColumnName, tableColumn.DbType, propVal.Value));
                        sbUpdSet.AppendFormat("{0} = @{0}", tableColumn.ColumnName);
                        sbInsFields.AppendFormat("{0}", tableColumn.ColumnName);
                        sbInsValues.AppendFormat("@{0}", tableColumn.ColumnName);
                    }
                }
                // No key matched a column, so a PRINT 0 batch is returned instead of an UPDATE
                // with no SET clause. The fldId parameter is still attached even though the text
                // does not use it.
                if (firstUpdateColumn)
                {
                    return provider.Provider.CreateSqlStringCommand("PRINT 0", paramList.ToArray());
                }
                // From here at least one column matched, so the WHERE clause, the closing
                // parentheses and the VALUES clause can be added unconditionally.
                sbUpdSet.Append("\nWHERE fldId = @fldId");
                sbInsFields.Append(")");
                sbInsValues.Append(")");
                sbInsFields.Append(sbInsValues.ToString());

                sbAll.AppendLine("BEGIN");
                sbAll.Append(sbUpdSet.ToString());
                sbAll.AppendLine("\nEND\nELSE\nBEGIN");
                sbAll.AppendLine(sbInsFields.ToString());
                sbAll.AppendLine("END");

                return provider.Provider.CreateSqlStringCommand(sbAll.ToString(), paramList.ToArray());
            }

            internal void OnGroupTableChanged()
            {
                // Clearing the text forces both field lists to be recomputed on the next
                // SelectCommandText read.
                selectSqlString = null;

                // Only tblOrganization is re-read. The extended-properties schema stays as cached
                // when the helper was built.
                tblOrganizationTableSchema = provider.GetTableSchema("tblOrganization");
            }

            private void EnsureSelectCommandText()
            {
                if (selectSqlString == null)
                {
                    // Read-only fields are the tblOrganization columns not listed in
                    // groupKnownFields, compared case-sensitively. Writable fields are the
                    // extended columns other than fldId.
                    groupReadOnlyFields = tblOrganizationTableSchema.Columns.Select(c => c.ColumnName).Except(groupKnownFields).ToArray();
                    extendedPropFields = tblOrganizationExtendedPropertiesTableSchema.Columns.Select(c => c.ColumnName).Except(new string[] { "fldId" }).ToArray();

                    // Both branches produce two statements in the same order, so the reader always
                    // sees the read-only set first and the extended set second. An empty list is
                    // replaced by NULL in either position.
                    if (groupReadOnlyFields.Length > 0)
                    {
                        // Names are joined without brackets, so a column name containing spaces
                        // would break this statement.
                        selectSqlString = string.Format("SELECT {0} FROM tblOrganization WHERE fldId = @GroupId; SELECT {1} FROM tblOrganizationExtendedProperties WHERE fldId = @GroupId;",
                            string.Join(", ", groupReadOnlyFields),
                            extendedPropFields.Length == 0 ? "NULL" : string.Join(", ", extendedPropFields));
                    }
                    else
                    {
                        selectSqlString = string.Format(@"
                            SELECT NULL FROM tblOrganization WHERE fldId = @GroupId; 
                            SELECT {0} FROM tblOrganizationExtendedProperties WHERE fldId = @GroupId",
                            extendedPropFields.Length == 0 ? "NULL" : string.Join(", ", extendedPropFields));
                    }
                }
            }
        }

        internal override Group CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email, bool inheritPermsFromParent, Guid calendarId, IDictionary<string, object> extendedProperties)
        {
            // Creates the group through spObs_CreateGroup, which returns the new group as a row.
            // Extended properties are written only if that row came back.
            Group group = null;
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                             "spObs_CreateGroup");
            command.AddInParameter("Name", DbType.String, name);
            command.AddInParameter("Parent", DbType.Int32, parentGroupId);
            command.AddInParameter("Department", DbType.Boolean, isDepartment);
            command.AddInParameter("Release", DbType.Boolean, isRelease);
            command.AddInParameter("Mailbox", DbType.String, email);
            command.AddInParameter("InheritPermsFromParent", DbType.Boolean, inheritPermsFromParent);
            command.AddInParameter("Calendar", DbType.Guid, calendarId);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    group = CreateGroupFromReader(reader);
            }

            // After the upsert, the properties are also copied onto the returned Group with
            // SetExtendedProperties, so callers see them without another read.
            if (group != null && extendedProperties != null && extendedProperties.Count > 0)
            {
                var upsertCommand = GroupTableHelper.CreateUpsertCommand(group.GroupId, extendedProperties);
                Provider.ExecuteNonQuery(upsertCommand);

                group.SetExtendedProperties(extendedProperties);
            }

            return group;
        }

        internal override bool UpdateGroup(Group group)
        {
            // Writes name, department flag, mailbox and calendar through spObs_UpdateGroup. The
            // result is its Status, false when no row returns.
            bool updated = false;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_UpdateGroup");
            command.AddInParameter("GroupId", DbType.String, group.GroupId);
            command.AddInParameter("Name", DbType.String, group.DisplayName);
            command.AddInParameter("Department", DbType.Boolean, group.IsDepartment);
            command.AddInParameter("Mailbox", DbType.String, group.Email);
            command.AddInParameter("Calendar", DbType.Guid, group.CalendarId);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    updated = reader.Get<bool>("Status");
            }

            // As in UpdateUser, the upsert runs regardless of the Status returned by the
            // procedure.
            if (group.ExtendedProperties != null && group.ExtendedProperties.Count > 0)
            {
                var upsertCommand = GroupTableHelper.CreateUpsertCommand(group.GroupId, group.ExtendedProperties);
                Provider.ExecuteNonQuery(upsertCommand);
            }

            return updated;
        }

        internal override bool DeleteGroup(int groupId, bool checkSubgroups)
        {
            // checkSubgroups is passed to spObs_DeleteGroup. The result is its Status, false when
            // it returns no row.
            bool deleted = false;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_DeleteGroup");
            command.AddInParameter("@GroupId", DbType.Int32, groupId);
            command.AddInParameter("@CheckSubgroups", DbType.Boolean, checkSubgroups);
            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    deleted = reader.Get<bool>("Status");
            }
            return deleted;
        }

        internal override bool MoveGroup(int groupId, int toGroupId)
        {
            // Returns the Status of moving groupId under toGroupId, false when the procedure
            // returns no row.
            bool removed = false;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spObs_MoveGroupToGroup");
            command.AddInParameter("@GroupId", DbType.Int32, groupId);
            command.AddInParameter("@ToGroupId", DbType.Int32, toGroupId);
            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    removed = reader.Get<bool>("Status");
            }
            return removed;

        }

        internal override Group GetGroupByGroupId(int groupId)
        {
            // Returns null when no row comes back; only the first row is mapped through
            // CreateGroupFromReader.
            Group group = null;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetGroupByGroupId");
            command.AddInParameter("GroupId", DbType.Int32, 4, groupId);

            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    group = CreateGroupFromReader(reader);
            }
            return group;
        }

        internal override Group GetGroupByPath(string path)
        {
            // Looks up a group by its path string and returns null when none matches.
            Group group = null;

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetGroupByPath");
            command.AddInParameter("path", DbType.String, path);
            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    group = CreateGroupFromReader(reader);
            }
            return group;
        }

        internal override Group GetParentGroup(int childGroupId)
        {
            // Returns the group whose child is childGroupId, or null when
            // spObs_GetParentGroupByGroupId returns no row.
            Group group = null;
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetParentGroupByGroupId");
            command.AddInParameter("GroupId", DbType.Int32, childGroupId);
            using (IDataReader reader = Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
            {
                if (reader.Read())
                    group = CreateGroupFromReader(reader);
            }
            return group;
        }

        internal override IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter)
        {
            // The name is passed through DbUtil.SafeSqlLikeClauseLiteral before it is sent, and
            // the filter enum goes as a single byte.
            string groupNameParameter = DbUtil.SafeSqlLikeClauseLiteral(groupName);
            var groups = new List<Group>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetGroupsByGroupName");
            command.AddInParameter("GroupName", DbType.String, groupNameParameter);
            command.AddInParameter("searchFilter", DbType.Byte, filter);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    var group = CreateGroupFromReader(reader);
                    groups.Add(group);
                }
            }
            return groups;
        }

        internal override IEnumerable<Group> GetUserParentGroups(int userId, int level)
        {
            // Groups the user belongs to at the given level of the hierarchy, one per row, as
            // decided by spObs_GetUserMemberOfParentByLevel.
            var groups = new List<Group>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetUserMemberOfParentByLevel");
            command.AddInParameter("userId", DbType.Int32, userId);
            command.AddInParameter("level", DbType.Int32, level);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    var group = CreateGroupFromReader(reader);
                    groups.Add(group);
                }
            }
            return groups;
        }

        internal override IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly)
        {
            // parent is sent as a string and readOnly as a flag; spOBS_GetObsSubTree decides which
            // groups of the tree the user gets.
            var groups = new List<Group>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spOBS_GetObsSubTree");
            command.AddInParameter("userId", DbType.Int32, 4, userId);
            command.AddInParameter("parent", DbType.String, parent);
            command.AddInParameter("readOnly", DbType.Boolean, readOnly);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    var group = CreateGroupFromReader(reader);
                    groups.Add(group);
                }
            }

            return groups;
        }

        internal override IEnumerable<Group> GetGroupObsSubTree(int groupId)
        {
            // Returns every group spOBS_GetGroupObsSubTree reports for the subtree under groupId.
            var groups = new List<Group>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spOBS_GetGroupObsSubTree");
            command.AddInParameter("groupId", DbType.Int32, 4, groupId);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    var group = CreateGroupFromReader(reader);
                    groups.Add(group);
                }
            }

            return groups;
        }

        internal override string GetGroupNumberPath(int groupId)
        {
            // The cast accepts a string or null scalar and throws for other types such as DBNull.
            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetGroupNumberPath");
            command.AddInParameter("groupId", DbType.Int32, 4, groupId);

            return (string)Provider.ExecuteScalar(command);
        }

        internal override IEnumerable<Group> GetMemberOf(int userId)
        {
            // All groups the user is a member of, one Group per row.
            var groups = new List<Group>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetUserMemberOf");
            command.AddInParameter("UserId", DbType.Int32, userId);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    var group = CreateGroupFromReader(reader);
                    groups.Add(group);
                }
            }

            return groups;
        }

        internal override IEnumerable<Member> GetMembers(int groupId)
        {
            // Both users and groups come from one result set. Each row's isGroup column decides
            // which factory maps it, so every row must carry the columns that factory reads.
            var members = new List<Member>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetGroupMembers");
            command.AddInParameter("GroupId", DbType.Int32, groupId);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    bool isGroup = reader.Get<bool>("isGroup");
                    if (isGroup)
                    {
                        Group group = CreateGroupFromReader(reader);
                        members.Add(group);
                    }
                    else
                    {
                        User user = CreateUserFromReader(reader);
                        members.Add(user);
                    }
                }
            }
            return members;
        }

        internal override IDictionary<string, object> GetGroupExtendedProperties(int groupId)
        {
            // As for users, reading SelectCommandText first fills the field lists the reader
            // helper walks. @GroupId serves both statements.
            DbCommand command = Provider.CreateSqlStringCommand(GroupTableHelper.SelectCommandText);
            command.AddInParameter("@GroupId", DbType.Int32, 4, groupId);

            using (var reader = Provider.ExecuteReader(command))
            {
                return CreateGroupExtendedPropertiesFromReader(reader);
            }
        }

        internal override void GroupSchemaChanged()
        {
            // Call after the columns of tblOrganization change; the cached select and read-only
            // list are rebuilt on next use.
            GroupTableHelper.OnGroupTableChanged();
        }

        internal override IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int groupId, int userId, string roleName)
        {
            var groups = new List<Group>();

            DbCommand command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                     "spObs_GetGroupInObsSubTreeByUserRole");
            command.AddInParameter("GroupId", DbType.Int32, groupId);
            command.AddInParameter("UserId", DbType.Int32, userId);
            // The role name parameter is declared with size 50.
            command.AddInParameter("RoleName", DbType.String, 50, roleName);

            using (IDataReader reader = Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    var group = CreateGroupFromReader(reader);
                    groups.Add(group);
                }
            }
            return groups;
        }

        private IDictionary<string, object> CreateGroupExtendedPropertiesFromReader(IDataReader reader)
        {
            // Same merge as CreateUserExtendedPropertiesFromReader: read-only tblOrganization
            // columns first, extended columns from the second result set next, in one
            // case-insensitive dictionary.
            IDictionary<string, object> props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            if (reader.Read())
            {
                for (int i = 0; i < GroupTableHelper.GroupReadonlyFields.Count; i++)
                {
                    props[GroupTableHelper.GroupReadonlyFields[i]] = reader[GroupTableHelper.GroupReadonlyFields[i]];
                }
            }

            // The second set is read only if it exists and has a row, so a group without an
            // extended row yields just the read-only entries.
            if (reader.NextResult() && reader.Read())
            {
                for (int i = 0; i < GroupTableHelper.ExtendedPropertiesFields.Count; i++)
                {
                    props[GroupTableHelper.ExtendedPropertiesFields[i]] = reader[GroupTableHelper.ExtendedPropertiesFields[i]];
                }
            }

            return props;
        }
        #endregion
    }
}
