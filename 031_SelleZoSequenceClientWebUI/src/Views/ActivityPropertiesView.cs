#region Using

using SelleZo.Sequence.Client.Views;

#endregion

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    /// <summary>
    ///     View for setting activity level properties.
    /// </summary>
    public class ActivityPropertiesView : PropertiesView, IActivityPropertiesUIView
    {
    }
}
