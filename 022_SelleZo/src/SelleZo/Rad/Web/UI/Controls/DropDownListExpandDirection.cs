namespace SelleZo.Rad.Web.UI
{
    /// <summary>The direction a drop-down list opens.</summary>
    public enum DropDownListExpandDirection
    {
    }
}
