/*
 * Produces content for one request, returned as an untyped object.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IDataStreamElementBinding
    {
        object GetContent(IRequest request);
    }
}
