namespace SelleZo.Rad.Web.UI
{
    /// <summary>The steps a rating is given in.</summary>
    public enum RatingPrecision
    {
        Item
    }
}
