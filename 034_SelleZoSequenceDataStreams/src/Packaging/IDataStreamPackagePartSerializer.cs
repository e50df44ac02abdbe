/*
 * Converts between package parts and elements. Serialize accepts only DataStreamElement types,
 * while Deserialize takes any T.
 */
namespace SelleZo.Sequence.DataStreams.Packaging
{
    public interface IDataStreamPackagePartSerializer
    {
        T Deserialize<T>(DataStreamPackagePart part);

        DataStreamPackagePart Serialize<T>(T element, string contentType, DataStreamPackage package) where T : DataStreamElement;
    }
}
