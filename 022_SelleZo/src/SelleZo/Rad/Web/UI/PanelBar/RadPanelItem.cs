namespace SelleZo.Rad.Web.UI
{
    /// <summary>An item of a panel bar: a header with child items or a content template.</summary>
    public class RadPanelItem : ControlItem
    {
    }
}
