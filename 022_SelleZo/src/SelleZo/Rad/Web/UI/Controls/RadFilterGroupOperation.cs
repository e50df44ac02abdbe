namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a filter joins the expressions of a group.</summary>
    public enum RadFilterGroupOperation
    {
    }
}
