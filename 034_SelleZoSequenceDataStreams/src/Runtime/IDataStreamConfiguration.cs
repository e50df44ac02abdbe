/*
 * Gives access to a configuration's DataStreamCommonServices.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IDataStreamConfiguration
    {
        DataStreamCommonServices Services { get; }
    }
}
