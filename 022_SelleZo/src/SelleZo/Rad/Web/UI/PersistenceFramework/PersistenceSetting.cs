namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control whose state a persistence manager saves and loads.</summary>
    public class PersistenceSetting
    {
    }
}
