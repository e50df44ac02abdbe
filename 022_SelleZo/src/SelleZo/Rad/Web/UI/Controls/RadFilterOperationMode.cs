namespace SelleZo.Rad.Web.UI
{
    /// <summary>Whether a filter filters its control on the server or on the client.</summary>
    public enum RadFilterOperationMode
    {
    }
}
