/*
 * Maps data stream packages and their parts to two SQL Server tables through a DataProvider that
 * Initialize builds, so Initialize must run first. Reads join each package with its data stream
 * part and build a StoredDataStreamPackage through ReadPackage. Other parts are attached to it
 * through ReadPart. Writes issue one command per package row and one per part. Because the
 * commands are separate, a failure midway leaves the rows already written unless an enclosing
 * transaction rolls them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Sql;
using SelleZo.Sequence.DataStreams.Packaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.DataStreams.Data.Sql
{
    /// <summary>
    /// SQL Server store of data stream packages: a row of tblDataStreamPackages per data stream and
    /// a row of tblDataStreamPackageParts per part, the data stream's own part included (its id is
    /// the data stream's). The tables are in DataStreamPackages.sql beside this file. Listed under
    /// the engine's persistence providers; the connection is the persistence database's. Inside a
    /// transaction scope (the edit context saves in one) every command joins it.
    /// </summary>
    internal sealed class SqlDataStreamPackageDataProvider : IDataStreamPackageDataProvider
    {
        private const string SelectPackages =
            "SELECT p.fldGuid, p.fldName, p.fldContainer, p.fldDescription, p.fldAlias, p.fldCreatedById, p.fldCreatedAt, p.fldUpdatedById, p.fldUpdatedAt, " +
            "r.fldName AS fldPartName, r.fldContentType, r.fldData " +
            "FROM tblDataStreamPackages p INNER JOIN tblDataStreamPackageParts r ON r.fldPackageGuid = p.fldGuid AND r.fldKind = @dataStreamKind";

        private const string SelectParts =
            "SELECT fldGuid, fldName, fldKind, fldContentType, fldData FROM tblDataStreamPackageParts WHERE fldPackageGuid = @dataStreamId";

        /// <summary>
        /// Set once by Initialize, and every method runs its commands through it.
        /// </summary>
        private DataProvider provider;

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        public IRetryErrorDetectionPolicy ErrorDetection { get { return SqlDbRetryErrorPolicy.Instance; } }

        /// <summary>
        /// Null when no package has the id.
        /// </summary>
        public DataStreamPackage GetDataStreamPackage(Guid dataStreamId)
        {
            // The id filter is appended after the join, so it selects the package row rather than
            // the part row.
            using (DbCommand command = provider.CreateSqlStringCommand(SelectPackages + " WHERE p.fldGuid = @dataStreamId"))
            {
                // Every read built from SelectPackages must bind this, since the join names the
                // parameter.
                command.AddInParameter("@dataStreamKind", DbType.Int32, (int)DataStreamPackagePartKind.DataStream);
                command.AddInParameter("@dataStreamId", DbType.Guid, dataStreamId);
                using (IDataReader reader = provider.ExecuteReader(command))
                {
                    // Only the first joined row is read and turned into the package.
                    return reader.Read() ? ReadPackage(reader) : null;
                }
            }
        }

        public ICollection<DataStreamPackage> GetDataStreamsPackages()
        {
            var packages = new List<DataStreamPackage>();
            using (DbCommand command = provider.CreateSqlStringCommand(SelectPackages))
            {
                command.AddInParameter("@dataStreamKind", DbType.Int32, (int)DataStreamPackagePartKind.DataStream);
                using (IDataReader reader = provider.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        packages.Add(ReadPackage(reader));
                    }
                }
            }
            return packages;
        }

        /// <summary>
        /// Every part of the package, the data stream's own part included.
        /// </summary>
        public ICollection<DataStreamPackagePart> GetDataStreamPackageParts(DataStreamPackage package)
        {
            var parts = new List<DataStreamPackagePart>();
            using (DbCommand command = provider.CreateSqlStringCommand(SelectParts))
            {
                // Parts are looked up by the package's id. Each part is linked to the package
                // object passed in, not to one read again.
                command.AddInParameter("@dataStreamId", DbType.Guid, package.Id);
                using (IDataReader reader = provider.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        parts.Add(ReadPart(reader, package));
                    }
                }
            }
            return parts;
        }

        /// <summary>
        /// The package row and the parts of the kind are read in one batch; the parts belong to
        /// that package. Empty when no package has the id.
        /// </summary>
        public ICollection<IDataStreamPackagePart> GetDataStreamPackageParts(Guid dataStreamId, DataStreamPackagePartKind kind)
        {
            var parts = new List<IDataStreamPackagePart>();
            // Two statements run in one round trip. The first result is the package row with its
            // data stream part, and the second holds the package's parts of the requested kind.
            using (DbCommand command = provider.CreateSqlStringCommand(SelectPackages + " WHERE p.fldGuid = @dataStreamId; " + SelectParts + " AND fldKind = @kind"))
            {
                command.AddInParameter("@dataStreamKind", DbType.Int32, (int)DataStreamPackagePartKind.DataStream);
                command.AddInParameter("@dataStreamId", DbType.Guid, dataStreamId);
                command.AddInParameter("@kind", DbType.Int32, (int)kind);
                using (IDataReader reader = provider.ExecuteReader(command))
                {
                    // The package is read first because every part needs it as its owner. Without
                    // a package row, the parts result is never reached.
                    if (!reader.Read())
                    {
                        return parts;
                    }
                    DataStreamPackage package = ReadPackage(reader);
                    // Moves past the package row to the parts result set. Any further rows in the
                    // first result are skipped.
                    reader.NextResult();
                    while (reader.Read())
                    {
                        parts.Add(ReadPart(reader, package));
                    }
                }
            }
            return parts;
        }

        public void AddDataStreamPackage(IDataStreamPackage package, IEnumerable<IDataStreamPackagePart> parts)
        {
            // The package row is inserted before its parts. CreatedById and CreatedAt are bound
            // only on this insert.
            using (DbCommand command = provider.CreateSqlStringCommand(
                "INSERT INTO tblDataStreamPackages (fldGuid, fldName, fldContainer, fldDescription, fldAlias, fldCreatedById, fldCreatedAt, fldUpdatedById, fldUpdatedAt) " +
                "VALUES (@dataStreamId, @name, @container, @description, @alias, @createdById, @createdAt, @updatedById, @updatedAt)"))
            {
                AddPackageParameters(command, package);
                command.AddInParameter("@createdById", DbType.Int32, package.CreatedById);
                command.AddInParameter("@createdAt", DbType.DateTime2, package.CreatedAt);
                provider.ExecuteNonQuery(command);
            }

            // Every part is inserted as given. Unless one has the DataStream kind, the reads,
            // which inner join on that part, will not find the package.
            foreach (var part in parts)
            {
                WritePart(package, part,
                    "INSERT INTO tblDataStreamPackageParts (fldPackageGuid, fldGuid, fldName, fldKind, fldContentType, fldData) " +
                    "VALUES (@dataStreamId, @partId, @name, @kind, @contentType, @data)");
            }
        }

        /// <summary>
        /// The package row keeps its created fields; its name, container, description, alias and
        /// updated fields are the package's.
        /// </summary>
        public void UpdateDataStreamPackage(IDataStreamPackage package, IEnumerable<IDataStreamPackagePart> added, IEnumerable<IDataStreamPackagePart> modified, IEnumerable<IDataStreamPackagePart> deleted)
        {
            using (DbCommand command = provider.CreateSqlStringCommand(
                "UPDATE tblDataStreamPackages SET fldName = @name, fldContainer = @container, fldDescription = @description, fldAlias = @alias, " +
                "fldUpdatedById = @updatedById, fldUpdatedAt = @updatedAt WHERE fldGuid = @dataStreamId"))
            {
                AddPackageParameters(command, package);
                provider.ExecuteNonQuery(command);
            }

            // Parts are applied in the order added, modified, deleted, each through its own
            // command.
            foreach (var part in added)
            {
                WritePart(package, part,
                    "INSERT INTO tblDataStreamPackageParts (fldPackageGuid, fldGuid, fldName, fldKind, fldContentType, fldData) " +
                    "VALUES (@dataStreamId, @partId, @name, @kind, @contentType, @data)");
            }

            foreach (var part in modified)
            {
                // An update matches the part by package id and part id. When no row matches,
                // nothing changes and no error is raised, since the affected count is not checked.
                WritePart(package, part,
                    "UPDATE tblDataStreamPackageParts SET fldName = @name, fldKind = @kind, fldContentType = @contentType, fldData = @data " +
                    "WHERE fldPackageGuid = @dataStreamId AND fldGuid = @partId");
            }

            foreach (var part in deleted)
            {
                // The part's other fields are ignored, because only its id and the package id
                // select the row.
                using (DbCommand command = provider.CreateSqlStringCommand("DELETE FROM tblDataStreamPackageParts WHERE fldPackageGuid = @dataStreamId AND fldGuid = @partId"))
                {
                    command.AddInParameter("@dataStreamId", DbType.Guid, package.Id);
                    command.AddInParameter("@partId", DbType.Guid, part.Id);
                    provider.ExecuteNonQuery(command);
                }
            }
        }

        public void DeleteDataStreamPackage(IDataStreamPackage package)
        {
            // Parts are deleted before the package in the same batch, so no part row is left
            // without its package row.
            using (DbCommand command = provider.CreateSqlStringCommand(
                "DELETE FROM tblDataStreamPackageParts WHERE fldPackageGuid = @dataStreamId; DELETE FROM tblDataStreamPackages WHERE fldGuid = @dataStreamId"))
            {
                command.AddInParameter("@dataStreamId", DbType.Guid, package.Id);
                provider.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Binds the seven parameters shared by the insert and update statements. DateTime2 keeps
        /// the full precision of a .NET DateTime, which DateTime would round to SQL Server
        /// datetime's coarser steps.
        /// </summary>
        private static void AddPackageParameters(DbCommand command, IDataStreamPackage package)
        {
            command.AddInParameter("@dataStreamId", DbType.Guid, package.Id);
            command.AddInParameter("@name", DbType.String, package.Name);
            command.AddInParameter("@container", DbType.String, package.Container);
            command.AddInParameter("@description", DbType.String, package.Description);
            command.AddInParameter("@alias", DbType.String, package.Alias);
            command.AddInParameter("@updatedById", DbType.Int32, package.UpdatedById);
            command.AddInParameter("@updatedAt", DbType.DateTime2, package.UpdatedAt);
        }

        /// <summary>
        /// Binds the same six parameters for both the part insert and the part update SQL, the kind
        /// as its integer value and the data as text. It then runs the statement.
        /// </summary>
        private void WritePart(IDataStreamPackage package, IDataStreamPackagePart part, string sql)
        {
            using (DbCommand command = provider.CreateSqlStringCommand(sql))
            {
                command.AddInParameter("@dataStreamId", DbType.Guid, package.Id);
                command.AddInParameter("@partId", DbType.Guid, part.Id);
                command.AddInParameter("@name", DbType.String, part.Name);
                command.AddInParameter("@kind", DbType.Int32, (int)part.Kind);
                command.AddInParameter("@contentType", DbType.String, part.ContentType);
                command.AddInParameter("@data", DbType.String, part.Data);
                provider.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// A package row joined with its data stream part.
        /// </summary>
        private DataStreamPackage ReadPackage(IDataReader reader)
        {
            // Columns are read by name, so the same method serves both the single-id read and the
            // full-list read. The package is given this provider. The data stream part's id is set
            // to the package id rather than read, because SelectPackages does not select the
            // part's fldGuid. Its kind is fixed to DataStream because the join already filtered on
            // it.
            var package = new StoredDataStreamPackage(reader.Get<Guid>("fldGuid"), reader.Get<string>("fldName"), this);
            package.Container = reader.Get<string>("fldContainer");
            package.Description = reader.Get<string>("fldDescription");
            package.Alias = reader.Get<string>("fldAlias");
            package.CreatedById = reader.Get<int>("fldCreatedById");
            package.CreatedAt = reader.Get<DateTime>("fldCreatedAt");
            package.UpdatedById = reader.Get<int>("fldUpdatedById");
            package.UpdatedAt = reader.Get<DateTime>("fldUpdatedAt");
            package.DataStreamPart = new StoredDataStreamPackagePart(package)
            {
                Id = package.Id,
                Name = reader.Get<string>("fldPartName"),
                Kind = DataStreamPackagePartKind.DataStream,
                ContentType = reader.Get<string>("fldContentType"),
                Data = reader.Get<string>("fldData")
            };
            return package;
        }

        private static DataStreamPackagePart ReadPart(IDataReader reader, DataStreamPackage package)
        {
            // Reads one row of SelectParts, with the kind column read as the enum type. The part
            // is owned by the package passed in, not by one built from this row.
            return new StoredDataStreamPackagePart(package)
            {
                Id = reader.Get<Guid>("fldGuid"),
                Name = reader.Get<string>("fldName"),
                Kind = reader.Get<DataStreamPackagePartKind>("fldKind"),
                ContentType = reader.Get<string>("fldContentType"),
                Data = reader.Get<string>("fldData")
            };
        }
    }
}
