/*
 * Runs the SQL Server delegation stored procedures through the inherited Provider. Each method
 * builds a stored-procedure command, binds typed parameters and runs it as a non-query, scalar,
 * data set or reader call. There are two write paths: one sends a whole XML list of delegations,
 * and one updates a single delegation and returns its generated id. Most read methods return the
 * raw DataSet or DataTable, while GetDelegationRights turns one row into a DelegationRights value.
 * No state is kept between calls apart from the Provider.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Principal;
using SelleZo.Sequence.Data.Configuration;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// Sql Serevr delegation data provider implementation.
	/// </summary>
	internal sealed class SqlDelegationDataProvider : DelegationDataProvider
	{
        /// <summary>
        /// Inserts or updates every delegation of the XML list in one call.
        /// </summary>
        internal override void UpdateDelegation(string xmlDelegation)
        {
            // The whole list is bound as a single Xml-typed parameter, so the procedure receives
            // the raw XML text unchanged.
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDelegation_UpdateDelegations");
            command.AddInParameter("@xml", DbType.Xml, xmlDelegation);

            this.Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Ends delegation id with the given completion date through one stored procedure and
        /// returns nothing.
        /// </summary>
        internal override void EndDelegation(int id, DateTime completionDate)
        {
            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDelegation_EndDelegation");
            command.AddInParameter("@id", DbType.Int32, id);
            command.AddInParameter("@completionDate", DbType.DateTime, completionDate);

            this.Provider.ExecuteNonQuery(command);
        }

        public override int UpdateDelegation(string xmlDelegation, int id, int userId, int replaceUserId, DateTime startDate, DateTime? endDate)
		{
			DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDelegation_Update");
			command.AddInParameter("@xml", DbType.Xml, xmlDelegation);
			command.AddInParameter("@id", DbType.Int32, id);
			command.AddInParameter("@userId", DbType.Int32, userId);
			command.AddInParameter("@replaceUserId", DbType.Int32, replaceUserId);
			command.AddInParameter("@satrtDtae", DbType.DateTime, startDate);
            command.AddInParameter("@endDate", DbType.DateTime, endDate);

            object value = this.Provider.ExecuteScalar(command);
			// The scalar result is unboxed straight to int, so a null or DBNull result throws here
			// instead of returning an id.
			int generatedId = (int)value;

			return generatedId;
		}
			
		public override DataSet SelectItemByDelegationId(int id)
		{
			DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDelegation_GetItemsById");
            command.AddInParameter("@id", DbType.Int32, id);

			return this.Provider.ExecuteDataSet(command);
		}

		public override DataSet GetDelegationItemsByUserId(int id, bool showHistory, DateTime now)
		{
			DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDelegation_GetItemsByUserId");
            command.AddInParameter("@userId", DbType.Int32, id);
            command.AddInParameter("@showHistory", DbType.Boolean, showHistory);
            command.AddInParameter("@now", DbType.DateTime, now);

			return this.Provider.ExecuteDataSet(command);
		}

		internal override DataTable GetDelegationById(int id)
		{
			DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDelegation_GetDelegationById");
            command.AddInParameter("@id", DbType.Int32, id);

            DataSet dataSet = this.Provider.ExecuteDataSet(command);
			// Only the first table of the returned set is used, and any further result sets from
			// the procedure are ignored.
			return dataSet.Tables[0];
		}

		internal override DelegationRights GetDelegationRights(int originalUserId, int currentUserId, Guid workflowSpaceId, DateTime now)
		{
			using (DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDelegation_GetDelegationRights"))
			{
                command.AddInParameter("@originalUser", DbType.Int32, originalUserId);
                command.AddInParameter("@currentUser", DbType.Int32, currentUserId);
                command.AddInParameter("@workflowSpaceId", DbType.Guid, workflowSpaceId);
                command.AddInParameter("@now", DbType.DateTime, now);
				
                // None is returned when the procedure yields no row or the DelegationRights column
                // is null.
                DelegationRights delegationRights = DelegationRights.None;
				
                // CloseConnection makes disposing the reader also close the connection it used.
                using (IDataReader reader = this.Provider.ExecuteReader(command, CommandBehavior.CloseConnection))
				{
					if (reader.Read())
					{
                        byte? delegationRight = reader.GetNullable<byte>("DelegationRights");
						if (delegationRight.HasValue)
						{
                            // The stored byte is cast directly to the enum, so a stored 3 becomes
                            // (DelegationRights)3.
                            delegationRights = (DelegationRights)delegationRight.Value;
						}
					}
				}
				return delegationRights;
			}
		}
	}
}
