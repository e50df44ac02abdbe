/*
 * Stores and reads image blobs in SQL Server through the inherited Provider, with one stored
 * procedure per operation. Reads map each row's fldGuid, fldContentType, fldContentLength and
 * fldContent columns into a BlobResource typed as Image. Writes bind the same four values from a
 * BlobResource as parameters. GetResources loads every row into a list before the reader is
 * disposed, GetResource returns null when no row matches, and ResourceExists leaves the conversion
 * of the scalar result to a base class helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.Data.Sql
{
    /// <summary>
    /// Image Resource Provider Sql implementation.
    /// </summary>
    internal class SqlImageResourceProvider : BlobResourceProvider
    {
        public override IEnumerable<BlobResource> GetResources()
        {
            const string procName = "spResource_GetImages";

            List<BlobResource> list = new List<BlobResource>();

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, procName);
            // The list is filled inside the using block, so all rows are read before the reader is
            // disposed. The caller gets a fully loaded collection, which is empty rather than null
            // when there are no rows.
            using (IDataReader reader = this.Provider.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // Each row gets the Image type fixed here, whatever its stored content type
                    // says.
                    var imageResource =
                        new BlobResource(
                            reader.Get<Guid>("fldGuid"),
                            BlobResourceType.Image,
                            reader.Get<String>("fldContentType"),
                            reader.Get<Int32>("fldContentLength"),
                            reader.Get<Byte[]>("fldContent"));

                    list.Add(imageResource);
                }
            }

            return list;
        }

        public override BlobResource GetResource(Guid resourceId)
        {
            const string procName = "spResource_GetImage";

            BlobResource retVal = null;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, procName);
            command.AddInParameter("resourceId", DbType.Guid, resourceId);

            using (IDataReader reader = this.Provider.ExecuteReader(command))
            {
                // Only the first row is read, and if the procedure returns none, retVal stays
                // null.
                if (reader.Read())
                {
                    retVal =
                        new BlobResource(
                            reader.Get<Guid>("fldGuid"),
                            BlobResourceType.Image,
                            reader.Get<String>("fldContentType"),
                            reader.Get<Int32>("fldContentLength"),
                            reader.Get<Byte[]>("fldContent"));
                }
            }

            return retVal;
        }

        public override void AddResource(BlobResource blobResource)
        {
            const string procName = "spResource_AddImage";

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, procName);
            command.AddInParameter("resourceId", DbType.Guid, blobResource.Id);
            command.AddInParameter("contentType", DbType.String, blobResource.ContentType);
            // ContentLength is sent as the object holds it and is not recomputed from Content.
            command.AddInParameter("contentLength", DbType.Int32, blobResource.ContentLength);
            // Unlike the other parameters, the content uses the overload that takes a size, given
            // here as Int32.MaxValue.
            command.AddInParameter("content", DbType.Binary, Int32.MaxValue, blobResource.Content);

            this.Provider.ExecuteNonQuery(command);
        }

        public override void UpdateResource(BlobResource blobResource)
        {
            // Binds exactly the same four parameters as AddResource and differs only in procedure
            // name, so a change to the parameter set must be made in both.
            const string procName = "spResource_UpdateImage";

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, procName);
            command.AddInParameter("resourceId", DbType.Guid, blobResource.Id);
            command.AddInParameter("contentType", DbType.String, blobResource.ContentType);
            command.AddInParameter("contentLength", DbType.Int32, blobResource.ContentLength);
            command.AddInParameter("content", DbType.Binary, Int32.MaxValue, blobResource.Content);

            this.Provider.ExecuteNonQuery(command);
        }

        public override void DeleteResource(Guid resourceId)
        {
            const string procName = "spResource_DeleteImage";

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, procName);
            command.AddInParameter("resourceId", DbType.Guid, resourceId);

            // The result of ExecuteNonQuery is discarded, so the caller is not told whether a row
            // was removed.
            this.Provider.ExecuteNonQuery(command);
        }

        public override Boolean ResourceExists(Guid resourceId)
        {
            const string procName = "spResource_ImageExists";

            bool exists;

            DbCommand command = this.Provider.CreateCommandByCommandType(CommandType.StoredProcedure, procName);
            command.AddInParameter("resourceId", DbType.Guid, resourceId);

            // The raw scalar is passed as-is to the inherited ResourceExistsFromObject, which
            // decides how it maps to true or false.
            exists = ResourceExistsFromObject(this.Provider.ExecuteScalar(command));

            return exists;
        }
    }
}
