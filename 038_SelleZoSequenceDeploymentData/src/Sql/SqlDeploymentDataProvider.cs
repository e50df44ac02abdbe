/*
 * Reads and writes workflow deployment versions and their stored packages through stored
 * procedures run on the Provider member, and also supplies table schema metadata, database object
 * scripting and job lookups. Each version query builds a command, adds typed parameters, runs it
 * and maps the rows through the private reader-to-version mapper, so all those procedures must
 * return the same column set. Saving a version sends the package bytes with their length and
 * content type, and the procedure's scalar result becomes the new id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PNMVersion = SelleZo.Sequence.Deployment.DeploymentVersion;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Deployment.Solutions;
using System.Data.SqlClient;

namespace SelleZo.Sequence.Deployment.Data.Sql
{
    class SqlDeploymentDataProvider : DeploymentDataProvider
    {
        /// <summary>
        /// Collects every row the procedure returns, in the order returned, into a new list; a
        /// workflow with no versions yields an empty list, never null.
        /// </summary>
        public override IEnumerable<PNMVersion> GetDeploymentVersions(Guid workflowId)
        {
            var result = new List<PNMVersion>();

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetWorkflowVersions");
            cmd.AddInParameter("@workflowId", DbType.Guid, workflowId);

            // CloseConnection makes disposing the reader at the end of the using block also close
            // the connection it runs on.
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
        /// Reads only the first row of the result; when the procedure returns no row for this id
        /// and workflow, the method returns null.
        /// </summary>
        public override PNMVersion GetDeploymentVersion(int versionId, Guid workflowId)
        {
            PNMVersion result = null;

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetWorkflowVersion");
            cmd.AddInParameter("@id", DbType.Int32, versionId);
            cmd.AddInParameter("@workflowId", DbType.Guid, workflowId);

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
        /// Same lookup as by id but keyed on the version name within the workflow; a missing name
        /// gives null, and if several rows match only the first is mapped.
        /// </summary>
        internal override PNMVersion GetDeploymentVersion(string name, Guid workflowId)
        {
            PNMVersion result = null;

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetWorkflowVersionByName");
            cmd.AddInParameter("@name", DbType.String, name);
            cmd.AddInParameter("@workflowId", DbType.Guid, workflowId);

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
        /// Shared by the three query methods above, so each of their procedures must return all
        /// nine columns named here; fldTWfGuid feeds WorkflowId.
        /// </summary>
        private PNMVersion GetDeploymentVersion(IDataReader dr)        
        {
            return new PNMVersion
            {
                Id = dr.Get<int>("fldId"),
                Name = dr.Get<string>("fldName"),
                WorkflowId = dr.Get<Guid>("fldTWfGuid"),
                WorkflowName = dr.Get<string>("fldWorkflowName"),
                Comments = dr.Get<string>("fldComments"),
                StoredAt = dr.Get<DateTime>("fldStoredAt"),
                Remarks = dr.Get<string>("fldRemarks"),
                UserId = dr.Get<int>("fldUserId"),
                UserDisplayName = dr.Get<string>("fldUserDisplayName"),
            };
        }

        /// <summary>
        /// Inserts a version and writes the id returned by the procedure back into the passed
        /// object, so callers read version.Id after this call.
        /// </summary>
        public override void AddDeploymentVersion(PNMVersion version, byte[] package, string contentType)
        {
            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_AddDeploymentVersion");
            cmd.AddInParameter("@workflowId", DbType.Guid, version.WorkflowId);
            cmd.AddInParameter("@name", DbType.String, version.Name);
            cmd.AddInParameter("@comments", DbType.String, version.Comments);
            cmd.AddInParameter("@storedAt", DbType.DateTime, version.StoredAt);
            cmd.AddInParameter("@remarks", DbType.String, version.Remarks);
            cmd.AddInParameter("@userId", DbType.Int32, version.UserId);
            cmd.AddInParameter("@package", DbType.Binary, package);
            // package must not be null: its Length is read here, before the command runs, and a
            // null array throws NullReferenceException.
            cmd.AddInParameter("@packageLength", DbType.Int32, package.Length);
            cmd.AddInParameter("@packageContentType", DbType.String, contentType);

            // The unboxing cast succeeds only if the first column of the first row is a boxed int;
            // a null result or another numeric type such as decimal throws.
            version.Id = (int)Provider.ExecuteScalar(cmd);
        }

        /// <summary>
        /// Sends only the id, comments and remarks, so the name, package and stored time are not
        /// part of this update.
        /// </summary>
        public override void UpdateDeploymentVersion(int versionId, string comments, string remarks)
        {
            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_UpdateDeploymentVersion");
            cmd.AddInParameter("@id", DbType.Int32, versionId);
            cmd.AddInParameter("@comments", DbType.String, comments);
            cmd.AddInParameter("@remarks", DbType.String, remarks);

            Provider.ExecuteNonQuery(cmd);
        }

        public override void DeleteDeploymentVersion(int versionId)
        {
            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_DeleteDeploymentVersion");
            cmd.AddInParameter("@id", DbType.Int32, versionId);

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// contentType is set to null first so the out value is defined even when no row matches;
        /// in that case both it and the returned array stay null.
        /// </summary>
        public override byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
        {
            byte[] result = null;
            contentType = null;

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetDeploymentVersionPackage");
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
        /// Scripting runs through a manager created from the default connection definition rather
        /// than through Provider, and the manager is disposed when the using block ends.
        /// </summary>
        internal override IEnumerable<Pair<DatabaseObject, System.Collections.Specialized.StringCollection>> ScriptDatabaseObjectsWithDepemdencies(IEnumerable<DatabaseObject> databaseObjects)
        {
            IEnumerable<Pair<DatabaseObject, System.Collections.Specialized.StringCollection>> result;
            using (DatabaseObjectsManager manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
            {
                result = manager.ScriptDatabaseObjectsWithDependencies(databaseObjects);                
            }

            return result;
        }

        /// <summary>
        /// Reads column metadata without fetching data: SchemaOnly returns only the result shape,
        /// and KeyInfo adds the key information read into IsKey and IsUnique.
        /// </summary>
        internal override DbTableSchema GetTableSchema(string tableName)
        {
            DbTableSchema schema = new DbTableSchema();

            // Doubles any closing bracket so the name stays inside the bracket quotes; for example
            // a]b becomes [a]]b] in the query text.
            var quotedTableName = tableName == null ? null : tableName.Replace("]", "]]");
            var cmd = Provider.CreateSqlStringCommand(string.Format("SELECT TOP 1 [{0}].* FROM [{0}] WITH(NOLOCK)", quotedTableName));
            using (var dr = Provider.ExecuteReader(cmd, CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo | CommandBehavior.CloseConnection))
            {
                foreach (DataRow dataRow in dr.GetSchemaTable().Rows)
                {
                    DbTableColumn column = new DbTableColumn();
                    column.ColumnName = dataRow.Field<string>("ColumnName");
                    column.Ordinal = dataRow.Field<int>("ColumnOrdinal");
                    column.Size = dataRow.Field<int>("ColumnSize");
                    column.IsLong = dataRow.Field<bool>("IsLong");
                    column.AllowDbNull = dataRow.Field<bool>("AllowDBNull");
                    column.IsAutoIncrement = dataRow.Field<bool>("IsAutoIncrement");
                    column.IsKey = dataRow.Field<bool>("IsKey");
                    column.IsUnique = dataRow.Field<bool>("IsUnique");
                    column.DbType = dataRow.Field<Type>("DataType").ToDbType();
                    // A DataRow indexer returns DBNull.Value rather than null for a missing value,
                    // so IsNull is used to skip columns that have no precision or scale.
                    if (!dataRow.IsNull("NumericPrecision"))
                    {
                        column.Precision = dataRow.Field<short>("NumericPrecision");
                    }
                    if (!dataRow.IsNull("NumericScale"))
                    {
                        column.Scale = dataRow.Field<short>("NumericScale");
                    }
                    // Every column is added in schema-table order; key columns are added a second
                    // time to the primary key list, so a composite key keeps that order too.
                    schema.AddColumn(column);

                    if (column.IsKey)
                    {
                        schema.AddPrimaryKeyColumn(column);
                    }
                }
            }

            return schema;
        }

        /// <summary>
        /// Passes the names as a table-valued parameter and returns whatever result sets the
        /// procedure produces as a DataSet.
        /// </summary>
        internal override DataSet GetJobs(IEnumerable<string> jobNames)
        {
            var tableValue = new DataTable();
            tableValue.Columns.Add("jobName", typeof(string));
            foreach (string jobName in jobNames)
            {
                // Each name becomes one row of the single jobName column; duplicates are kept and
                // an empty sequence gives a table with no rows.
                tableValue.Rows.Add(new object[] { jobName });
            }

            // The cast requires Provider to create SqlClient parameters; any other parameter type
            // throws InvalidCastException. Structured plus TypeName sends the DataTable as the
            // [dbo].[JobNames] table type, whose columns must match the jobName column.
            SqlParameter param = (SqlParameter)Provider.CreateParameter("jobNames");
            param.SqlDbType = SqlDbType.Structured;
            param.Value = tableValue;
            param.TypeName = "[dbo].[JobNames]";

            var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spDeployment_GetJobs");
            cmd.Parameters.Add(param);
            
            return Provider.ExecuteDataSet(cmd);
        }
    }
}
