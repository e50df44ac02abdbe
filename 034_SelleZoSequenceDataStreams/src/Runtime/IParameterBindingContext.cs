/*
 * Groups a ParameterDescriptor with the IRequest it is read against, so both travel as one context
 * object.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Specialized;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IParameterBindingContext
    {
        ParameterDescriptor ParameterDescriptor { get; }
        IRequest Request { get; }
    }
}
