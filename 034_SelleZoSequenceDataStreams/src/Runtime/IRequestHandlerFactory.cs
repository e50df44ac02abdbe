/*
 * Given a request, returns the IRequestHandler that will process it.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IRequestHandlerFactory
    {
        IRequestHandler CreateHandler(IRequest request);
    }
}
