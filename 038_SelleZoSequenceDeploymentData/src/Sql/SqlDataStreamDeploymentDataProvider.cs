/*
 * Stores and reads versioned data stream deployment packages through named stored procedures on
 * the inherited Provider. The three lookup methods each open a reader and hand every row, or only
 * the first, to the private GetDeploymentVersion(IDataReader), so all three procedures must return
 * the columns it reads. Adding a version sends its fields and package, then writes the id returned
 * by the database back onto the passed object; update and delete act on that id alone. Scripting
 * database objects bypasses Provider and goes through a data object manager on the default
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Data.Sql
{
	internal sealed class SqlDataStreamDeploymentDataProvider : DataStreamDeploymentDataProvider
	{
		/// <summary>
		/// Gets the deployment versions.
		/// </summary>
		/// <param name="dataStreamId">The data stream id.</param>
		/// <returns></returns>
		public override IEnumerable<DataStreamDeploymentVersion> GetDeploymentVersions(Guid dataStreamId)
		{
			List<DataStreamDeploymentVersion> versionCollection = new List<DataStreamDeploymentVersion>();

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetDataStreamDeploymentVersions");
			cmd.AddInParameter("@dataStreamId", DbType.Guid, dataStreamId);

			// CloseConnection ties the connection's lifetime to the reader, so leaving the using
			// block closes both.
			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				while (dr.Read())
				{
					// Calls the private row-mapping overload, not the public lookups; overload
					// resolution picks it because dr is an IDataReader.
					DataStreamDeploymentVersion version = GetDeploymentVersion(dr);
					versionCollection.Add(version);
				}
			}

			return versionCollection;
		}

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="versionId">The version id.</param>
		/// <param name="dataStreamId">The data stream id.</param>
		/// <returns></returns>
		public override DataStreamDeploymentVersion GetDeploymentVersion(int versionId, Guid dataStreamId)
		{
			DataStreamDeploymentVersion version = null;

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetDataStreamDeploymentVersion");
			cmd.AddInParameter("@id", DbType.Int32, versionId);
			cmd.AddInParameter("@dataStreamId", DbType.Guid, dataStreamId);

			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				// Only the first row is read; when none matches, null is returned rather than an
				// exception being thrown.
				if (dr.Read())
				{
					version = GetDeploymentVersion(dr);
				}
			}

			return version;
		}

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataStreamId">The data stream id.</param>
		/// <returns></returns>
		public override DataStreamDeploymentVersion GetDeploymentVersion(string name, Guid dataStreamId)
		{
			DataStreamDeploymentVersion version = null;

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetDataStreamDeploymentVersionByName");
			// Same mapping as the id lookup, but the row is found by name within the given data
			// stream.
			cmd.AddInParameter("@name", DbType.String, name);
			cmd.AddInParameter("@dataStreamId", DbType.Guid, dataStreamId);

			using (IDataReader dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
			{
				if (dr.Read())
				{
					version = GetDeploymentVersion(dr);
				}
			}

			return version;
		}

		/// <summary>
		/// Adds the deployment version.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="package">The package.</param>
		/// <param name="contentType">Type of the content.</param>
		public override void AddDeploymentVersion(DataStreamDeploymentVersion version, byte[] package, string contentType)
		{
			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_AddDataStreamDeploymentVersion");
			cmd.AddInParameter("@dataStreamId", DbType.Guid, version.DataStreamId);
			cmd.AddInParameter("@name", DbType.String, version.Name);
			cmd.AddInParameter("@comments", DbType.String, version.Comments);
			cmd.AddInParameter("@storedAt", DbType.DateTime, version.StoredAt);
			cmd.AddInParameter("@remarks", DbType.String, version.Remarks);
			cmd.AddInParameter("@userId", DbType.Int32, version.UserId);
			cmd.AddInParameter("@package", DbType.Binary, package);
			// package.Length is read while the parameters are added, so a null package throws
			// before the command is executed; the content type is stored beside the bytes so
			// GetDeploymentVersionPackage can return it later.
			cmd.AddInParameter("@packageLength", DbType.Int32, package.Length);
			cmd.AddInParameter("@packageContentType", DbType.String, contentType);

			// ExecuteScalar returns the first column of the first row, and the unboxing cast needs
			// a boxed int there; any other type or null makes it throw and leaves version.Id
			// unchanged. On success the caller's object carries the new id.
			version.Id = (int)Provider.ExecuteScalar(cmd);
		}

		/// <summary>
		/// Updates the comments and remarks of the specified deployment version.
		/// </summary>
		/// <param name="versionId">The identifier.</param>
		/// <param name="comments">The comments.</param>
		/// <param name="remarks">The remarks.</param>
		public override void UpdateDeploymentVersion(int versionId, string comments, string remarks)
		{
			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_UpdateDataStreamDeploymentVersion");
			// Only the id, comments and remarks are passed to the procedure.
			cmd.AddInParameter("@id", DbType.Int32, versionId);
			cmd.AddInParameter("@comments", DbType.String, comments);
			cmd.AddInParameter("@remarks", DbType.String, remarks);

			Provider.ExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Deletes the deployment version with the specified identifier.
		/// </summary>
		/// <param name="versionId"></param>
		public override void DeleteDeploymentVersion(int versionId)
		{
			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_DeleteDataStreamDeploymentVersion");
			// Deletion is keyed by the version id alone, with no data stream id.
			cmd.AddInParameter("@id", DbType.Int32, versionId);
			Provider.ExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Gets the deployment package content.
		/// </summary>
		/// <param name="versionId">The version id.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <returns></returns>
		public override byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
		{
			byte[] content = null;
			// Both outputs start as null and stay null when no row is found for versionId.
			contentType = null;

			DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetDataStreamDeploymentVersionPackage");
			cmd.AddInParameter("@id", DbType.Int32, versionId);

			using (IDataReader dr = Provider.ExecuteReader(cmd))
			{
				if (dr.Read())
				{
					content = dr.Get<byte[]>("fldPackage");
					contentType = dr.Get<string>("fldPackageContentType");
				}
			}

			return content;
		}

		internal override IEnumerable<Pair<DatabaseObject, StringCollection>> ScriptDatabaseObjectsWithDepemdencies(IEnumerable<DatabaseObject> databaseObjects)
		{
			IEnumerable<Pair<DatabaseObject, StringCollection>> result;

			// The manager is disposed when the using block ends, after the scripting call has
			// returned its result.
			using (var manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
			{
				result = manager.ScriptDatabaseObjectsWithDependencies(databaseObjects);
			}

			return result;
		}

		#region Private methods

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="dr">The dr.</param>
		/// <returns></returns>
		private DataStreamDeploymentVersion GetDeploymentVersion(IDataReader dr)
		{
			// Maps the reader's current row, so the caller must already have called Read and got
			// true, and each listed column must be present in the result set.
			DataStreamDeploymentVersion version = new DataStreamDeploymentVersion
			{
				Id = dr.Get<int>("fldId"),
				Name = dr.Get<string>("fldName"),
				DataStreamId = dr.Get<Guid>("fldDataStreamId"),
				DataStreamName = dr.Get<string>("fldDataStreamName"),
				Comments = dr.Get<string>("fldComments"),
				StoredAt = dr.Get<DateTime>("fldStoredAt"),
				Remarks = dr.Get<string>("fldRemarks"),
				UserId = dr.Get<int>("fldUserId"),
				UserDisplayName = dr.Get<string>("fldUserDisplayName"),
			};

			return version;
		}

		#endregion
	}
}
