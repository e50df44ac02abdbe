using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// The page's add-ons as one unit: SequencePageBase passes its view-state calls through it.
    /// </summary>
    public interface IPageAdapterManager : IStateManager
    {
    }
}
