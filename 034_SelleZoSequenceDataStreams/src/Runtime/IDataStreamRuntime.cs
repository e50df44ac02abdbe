/*
 * Exposes a runtime's DataStreamConfiguration.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IDataStreamRuntime
    {
        DataStreamConfiguration Configuration { get; }
    }
}
