/*
 * Builds a request handler for a request, given an inner handler.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IFilterRequestHandlerFactory
    {
        IRequestHandler CreateHandler(IRequest request, IRequestHandler innerHandler);
    }
}
