namespace SelleZo.Rad.Web.UI
{
    /// <summary>The grid lines a tree list draws.</summary>
    public enum TreeListGridLines
    {
    }
}
