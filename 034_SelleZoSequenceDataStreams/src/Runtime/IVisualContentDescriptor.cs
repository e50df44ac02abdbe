/*
 * A visual content descriptor exposes its content template as a raw object that writes itself and
 * also carries a name.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IVisualContentDescriptor
    {
        IVisualContentRawObject ContentTemplate { get; }
    }

    public interface IVisualContentRawObject : IRawObject
    {
        string Name { get; }
    }
}
