/*
 * A request handler whose ProcessRequestAsync always throws NotSupportedException synchronously,
 * before any Task exists, so callers see the exception at the call rather than on await.
 */
using System;
using System.Threading.Tasks;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    public class DesigntimeTableToLabelTranslatorDataHandler : IRequestHandler
    {
        public DesigntimeTableToLabelTranslatorDataHandler()
        {

        }

        public Task<IResponse> ProcessRequestAsync(IRequest request, System.Threading.CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
