/*
 * Builds an IVisualBinding from a VisualDescriptor, with the same shape as the translator and
 * formatter factories.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IVisualBindingFactory
    {
        IVisualBinding CreateBinding(VisualDescriptor visualDescriptor);
    }
}
