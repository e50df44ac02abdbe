/*
 * A request carries two string-keyed dictionaries: named parameter values and any other properties
 * attached to the request.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IRequest
    {
        IDictionary<string, object> Parameters { get; }
        IDictionary<string, object> Properties { get; }
    }
}
