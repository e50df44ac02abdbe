using SelleZo.Rad.Web.Design;

namespace SelleZo.Rad.Web.UI.Desktop
{
    /// <summary>The window manager wizard's page of the manager's keyboard shortcuts (its Shortcuts collection).</summary>
    public class RadWindowManagerShortCuts : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "Shortcuts"; }
        }
    }
}
