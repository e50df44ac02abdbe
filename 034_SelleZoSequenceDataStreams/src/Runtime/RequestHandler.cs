using System;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents the base class from which other classes derive, providing default functionality for processing requests for DataStream descriptors.
    /// </summary>
    public abstract class RequestHandler : IRequestHandler
    {
        /// <summary>
        /// When set, every request is delegated to it; when null, the base throws.
        /// </summary>
        private IRequestHandler innerHandler;

        /// <summary>
        /// Initializes a new instance of the RequestHandler class.
        /// </summary>
        protected RequestHandler()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RequestHandler class using the specified IRequestHandler.
        /// </summary>
        /// <param name="innerHandler">An IRequestHandler instance.</param>
        protected RequestHandler(IRequestHandler innerHandler)
        {
            this.innerHandler = innerHandler;
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="request">The IRequest object.</param>
        /// <param name="cancellationToken">Not currently supported.</param>
        public virtual Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // Derived classes either pass an inner handler or override this method; otherwise
            // requests throw NotImplementedException.
            if (innerHandler != null)
            {
                return innerHandler.ProcessRequestAsync(request, cancellationToken);
            }

            throw new NotImplementedException();
        }
    }
}
