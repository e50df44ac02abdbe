/*
 * Data-provider contract for data stream packages and their parts, keyed by data stream id. Reads
 * return whole packages or their parts, and writes take a package together with the parts that
 * change with it.
 */
namespace SelleZo.Sequence.DataStreams.Data
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Data;
    using Packaging;
    using SelleZo.Sequence.Runtime;

    internal interface IDataStreamPackageDataProvider : IDataProvider
    {
        IRetryErrorDetectionPolicy ErrorDetection { get; }

        DataStreamPackage GetDataStreamPackage(Guid dataStreamId);

        ICollection<DataStreamPackage> GetDataStreamsPackages();

        ICollection<DataStreamPackagePart> GetDataStreamPackageParts(DataStreamPackage package);

        /// <summary>
        /// Filters parts by data stream id and kind and returns interface-typed parts, unlike the
        /// overload above, which takes a package and returns concrete parts.
        /// </summary>
        ICollection<IDataStreamPackagePart> GetDataStreamPackageParts(Guid dataStreamId, DataStreamPackagePartKind kind);

        void AddDataStreamPackage(IDataStreamPackage package, IEnumerable<IDataStreamPackagePart> parts);

        /// <summary>
        /// Changes arrive as three separate part sets, so callers must sort each part into added,
        /// modified or deleted.
        /// </summary>
        void UpdateDataStreamPackage(IDataStreamPackage package, IEnumerable<IDataStreamPackagePart> added, IEnumerable<IDataStreamPackagePart> modified, IEnumerable<IDataStreamPackagePart> deleted);

        void DeleteDataStreamPackage(IDataStreamPackage package);
    }
}
