namespace SelleZo.Rad.Web.Design
{
    /// <summary>The item style a list view layout takes (e.g. the floated tiles' size and margins); IsEmpty when nothing is set.</summary>
    public interface IRadListViewLayoutStyle
    {
        bool IsEmpty { get; }
    }

    /// <summary>A list view layout that takes an item style.</summary>
    internal interface IRadListViewStylableLayout
    {
        IRadListViewLayoutStyle ItemStyle { get; set; }
    }

    /// <summary>A list view layout that takes an item style of the given kind.</summary>
    internal interface IRadListViewStylableLayout<T> where T : IRadListViewLayoutStyle
    {
        T ItemStyle { get; set; }
    }
}
