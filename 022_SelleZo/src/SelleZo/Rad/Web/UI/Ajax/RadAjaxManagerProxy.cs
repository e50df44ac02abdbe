namespace SelleZo.Rad.Web.UI
{
    /// <summary>Adds the AJAX settings of a content page or user control to the page's AJAX manager.</summary>
    public class RadAjaxManagerProxy : System.Web.UI.Control
    {
    }
}
