namespace SelleZo.Rad.Web.UI
{
    /// <summary>Adds persistence settings of a content page or user control to the page's persistence manager.</summary>
    public class RadPersistenceManagerProxy : System.Web.UI.Control
    {
    }
}
