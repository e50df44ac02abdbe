/*
 * Stores and reads solution deployment versions the same way the workflow provider does, but each
 * method calls a solution-specific stored procedure on Provider and keys versions by a solution
 * Guid instead of a workflow Guid. Versions can be listed, fetched by id or by name, added with
 * their package bytes, updated in comments and remarks, deleted, and have their package fetched
 * with its content type. Every query that returns versions maps its rows through one private
 * mapper.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Solutions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SelleZo.Sequence.Deployment.Data.Sql
{
    internal sealed class SqlSolutionDeploymentDataProvider : SolutionDeploymentDataProvider
    {
        /// <summary>
        /// Inserts a solution version and stores the id returned by the procedure in version.Id;
        /// package must not be null because its Length is read before the call, and the scalar must
        /// be a boxed int for the cast to succeed.
        /// </summary>
        public override void AddDeploymentVersion(SolutionDeploymentVersion version, byte[] package, string contentType)
        {
            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_AddSolutionDeploymentVersion");
            cmd.AddInParameter("@solutionId", DbType.Guid, version.SolutionId);
            cmd.AddInParameter("@name", DbType.String, version.Name);
            cmd.AddInParameter("@comments", DbType.String, version.Comments);
            cmd.AddInParameter("@storedAt", DbType.DateTime, version.StoredAt);
            cmd.AddInParameter("@remarks", DbType.String, version.Remarks);
            cmd.AddInParameter("@userId", DbType.Int32, version.UserId);
            cmd.AddInParameter("@package", DbType.Binary, package);
            cmd.AddInParameter("@packageLength", DbType.Int32, package.Length);
            cmd.AddInParameter("@packageContentType", DbType.String, contentType);

            version.Id = (int)Provider.ExecuteScalar(cmd);
        }

        /// <summary>
        /// Deletes by version id alone; no solution id is passed to the procedure.
        /// </summary>
        public override void DeleteDeploymentVersion(int versionId)
        {
            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_DeleteSolutionDeploymentVersion");
            cmd.AddInParameter("@id", DbType.Int32, versionId);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Maps only the first row; returns null when no version has this id under this solution.
        /// </summary>
        public override SolutionDeploymentVersion GetDeploymentVersion(int versionId, Guid solutionId)
        {
            SolutionDeploymentVersion result = null;

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetSolutionDeploymentVersion");
            cmd.AddInParameter("@id", DbType.Int32, versionId);
            cmd.AddInParameter("@solutionId", DbType.Guid, solutionId);

            // CloseConnection ties the connection's lifetime to the reader, so disposing the
            // reader closes it.
            using (var dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
            {
                if (dr.Read())
                {
                    result = GetDeploymentVersion(dr);
                }
            }
            return result;
        }

        /// <summary>
        /// Looks the version up by name within the solution; a missing name gives null, and only
        /// the first matching row is mapped.
        /// </summary>
        public override SolutionDeploymentVersion GetDeploymentVersion(string name, Guid solutionId)
        {
            SolutionDeploymentVersion result = null;

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetSolutionDeploymentVersionByName");
            cmd.AddInParameter("@name", DbType.String, name);
            cmd.AddInParameter("@solutionId", DbType.Guid, solutionId);

            using (var dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
            {
                if (dr.Read())
                {
                    result = GetDeploymentVersion(dr);
                }
            }
            return result;
        }

        /// <summary>
        /// Both outputs start as null, so when no row matches the caller gets a null array and a
        /// null content type.
        /// </summary>
        public override byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
        {
            byte[] result = null;
            contentType = null;

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetSolutionDeploymentVersionPackage");
            cmd.AddInParameter("@id", DbType.Int32, versionId);

            using (var dr = Provider.ExecuteReader(cmd))
            {
                if (dr.Read())
                {
                    result = dr.Get<byte[]>("fldPackage");
                    contentType = dr.Get<string>("fldPackageContentType");
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new list from every returned row, so a solution with no versions gives an empty
        /// list rather than null.
        /// </summary>
        public override IEnumerable<SolutionDeploymentVersion> GetDeploymentVersions(Guid solutionId)
        {
            var result = new List<SolutionDeploymentVersion>();

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetSolutionDeploymentVersions");
            cmd.AddInParameter("@solutionId", DbType.Guid, solutionId);

            using (var dr = Provider.ExecuteReader(cmd, CommandBehavior.CloseConnection))
            {
                while (dr.Read())
                {
                    var version = GetDeploymentVersion(dr);
                    result.Add(version);
                }
            }
            return result;
        }

        /// <summary>
        /// Passes only the id, comments and remarks to the procedure; name, package and stored time
        /// are not sent.
        /// </summary>
        public override void UpdateDeploymentVersion(int versionId, string comments, string remarks)
        {
            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_UpdateSolutionDeploymentVersion");
            cmd.AddInParameter("@id", DbType.Int32, versionId);
            cmd.AddInParameter("@comments", DbType.String, comments);
            cmd.AddInParameter("@remarks", DbType.String, remarks);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Shared by the by-id, by-name and list queries, so each of their procedures must return
        /// all nine columns named here, with fldSolutionId and fldSolutionName in place of the
        /// workflow columns.
        /// </summary>
        private SolutionDeploymentVersion GetDeploymentVersion(IDataReader dr)
        {
            return new SolutionDeploymentVersion
            {
                Id = dr.Get<int>("fldId"),
                Name = dr.Get<string>("fldName"),
                SolutionId = dr.Get<Guid>("fldSolutionId"),
                SolutionName = dr.Get<string>("fldSolutionName"),
                Comments = dr.Get<string>("fldComments"),
                StoredAt = dr.Get<DateTime>("fldStoredAt"),
                Remarks = dr.Get<string>("fldRemarks"),
                UserId = dr.Get<int>("fldUserId"),
                UserDisplayName = dr.Get<string>("fldUserDisplayName"),
            };
        }
    }
}
