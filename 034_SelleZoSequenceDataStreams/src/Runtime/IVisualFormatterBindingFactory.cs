/*
 * Builds an IVisualFormatterBinding from a VisualDescriptor, with the same method shape as the
 * visual and translator binding factories.
 */
using SelleZo.Sequence.Environment.Extensions.Composition;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IVisualFormatterBindingFactory
    {
        IVisualFormatterBinding CreateBinding(VisualDescriptor visualDescriptor);
    }
}
