namespace SelleZo.Rad.Web.UI
{
    /// <summary>A data source reading the entity sets of an OData service.</summary>
    public class RadODataDataSource : RadWebControl
    {
    }
}
