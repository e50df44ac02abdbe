namespace SelleZo.Rad.Web.UI.Upload
{
    /// <summary>
    /// The state an upload's client posts back; derived states add what their control needs.
    /// </summary>
    public class RadUploadClientSide
    {
    }
}
