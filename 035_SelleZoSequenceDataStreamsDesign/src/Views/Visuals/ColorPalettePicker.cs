using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// The colour palette chooser of the visual format editors: a combo box whose selected value is the
    /// formatter's palette name (VisualFormatCircular and VisualFormatMultiSeries read and write
    /// <c>SelectedValue</c>); its palettes are the items the editor's markup lists.
    /// </summary>
    public class ColorPalettePicker : RadComboBox
    {
    }
}
