/*
 * Asynchronously turns an IRequest into an IResponse, with a token the caller can use to cancel
 * the work.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IRequestHandler
    {
        Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken);
    }
}
