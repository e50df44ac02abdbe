using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The elements a context menu opens on.</summary>
    public class ContextMenuTargetCollection : Collection<ContextMenuTarget>
    {
    }
}
