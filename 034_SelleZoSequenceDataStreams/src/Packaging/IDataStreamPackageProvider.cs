/*
 * Public contract for finding packages, all at once or one by qualified name or data stream id. It
 * also creates a package from a DataStream, adds it and updates it.
 */
namespace SelleZo.Sequence.DataStreams.Packaging
{
    using System.Collections.Generic;

    public interface IDataStreamPackageProvider
    {
        IEnumerable<DataStreamPackage> GetDataStreamPackages();

        DataStreamPackage GetDataStreamPackage(string qualifiedName);

        DataStreamPackage GetDataStreamPackage(System.Guid dataStreamId);

        DataStreamPackage CreateDataStreamPackage(DataStream dataStream);

        void AddDataStreamPackage(DataStreamPackage package);

        void UpdatePackage(DataStreamPackage package);
    }
}
