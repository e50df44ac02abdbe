using System.Collections;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control or item whose Items hold control items (a panel bar and its items).</summary>
    public interface IControlItemContainer
    {
        IList Items { get; }
    }
}
