namespace SelleZo.Rad.Web.UI
{
    /// <summary>A node of a site map.</summary>
    public class RadSiteMapNode : ControlItem
    {
    }
}
