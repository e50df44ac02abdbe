/*
 * Builds an IParameterBinding from a ParameterDescriptor; each implementation decides which
 * binding to return.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IParameterBindingFactory
    {
        IParameterBinding CreateBinding(ParameterDescriptor descriptor);
    }
}
