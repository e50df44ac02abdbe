namespace SelleZo.Rad.Web.UI
{
    /// <summary>Saves and loads the state of the controls its settings name.</summary>
    public class RadPersistenceManager : System.Web.UI.Control
    {
    }
}
