/*
 * Contract for an editor that exposes a read-only Format string.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    interface IVisualFormatterEditor
    {
        string Format { get; }
    }
}
