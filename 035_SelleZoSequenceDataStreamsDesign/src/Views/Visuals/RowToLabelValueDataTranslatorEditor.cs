/*
 * Designer view for the RowToLabelValueDataTranslator whose SaveTo writes nothing back to the
 * component.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public class RowToLabelValueDataTranslatorEditor : VisualTranslatorDesignerView<RowToLabelValueDataTranslator>
    {
        public override void SaveTo(RowToLabelValueDataTranslator component)
        {
        }
    }
}
