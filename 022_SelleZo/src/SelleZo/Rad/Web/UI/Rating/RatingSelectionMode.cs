namespace SelleZo.Rad.Web.UI
{
    /// <summary>Whether a rating marks the items up to the chosen one or only that one.</summary>
    public enum RatingSelectionMode
    {
        Continuous
    }
}
