namespace SelleZo.Rad.Web.UI
{
    /// <summary>A data form: one record of its data source shown and edited through templates.</summary>
    [EmbeddedSkin("DataForm")]
    public class RadDataForm : RadDataBoundControl
    {
    }
}
