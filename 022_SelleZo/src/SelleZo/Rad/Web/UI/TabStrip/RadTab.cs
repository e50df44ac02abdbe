namespace SelleZo.Rad.Web.UI
{
    /// <summary>A tab of a tab strip, with its child tabs.</summary>
    public class RadTab : ControlItem
    {
    }
}
