/*
 * Lets a data-bound visual expose its VisualTranslator read-only.
 */
namespace SelleZo.Sequence.DataStreams
{
    public interface IDataBoundVisual
    {
        VisualTranslator Translator { get; }
    }
}
