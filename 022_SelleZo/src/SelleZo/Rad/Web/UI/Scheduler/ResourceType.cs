namespace SelleZo.Rad.Web.UI
{
    /// <summary>A kind of resource appointments use (rooms, people, ...), read from its own data source.</summary>
    public class ResourceType
    {
    }
}
