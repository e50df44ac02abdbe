/*
 * Produces an IDataStreamPackage from an argument-free Pack call.
 */
namespace SelleZo.Sequence.DataStreams.Packaging
{
    internal interface IDataStreamPackager
    {
        IDataStreamPackage Pack();
    }
}
