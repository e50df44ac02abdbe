/*
 * Internal factory, since it has no access modifier, that builds an ITranslatorBinding from a
 * VisualDescriptor.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    interface ITranslatorBindingFactory
    {
        ITranslatorBinding CreateBinding(VisualDescriptor visualDescriptor);
    }
    
}
