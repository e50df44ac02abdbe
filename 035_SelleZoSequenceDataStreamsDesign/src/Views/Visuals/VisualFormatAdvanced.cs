using System.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// The advanced-options section that the visual format editors hold (their AdvancedFormatControl field);
    /// a user control whose content is its markup. The editors read none of its members.
    /// </summary>
    public class VisualFormatAdvanced : UserControl
    {
    }
}
