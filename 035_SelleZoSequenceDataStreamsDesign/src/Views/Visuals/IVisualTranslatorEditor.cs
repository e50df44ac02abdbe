/*
 * Declares a label property name and whether an editor supports it.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    internal interface IVisualTranslatorEditor
    {
        string LabelProperty { get; }

        bool SupportLabelProperty { get; }
    }
}
