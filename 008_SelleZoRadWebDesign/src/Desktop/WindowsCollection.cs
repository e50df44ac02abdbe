using SelleZo.Rad.Web.Design;

namespace SelleZo.Rad.Web.UI.Desktop
{
    /// <summary>The window manager wizard's page of the manager's windows (its Windows collection).</summary>
    public class WindowsCollection : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "Windows"; }
        }
    }
}
