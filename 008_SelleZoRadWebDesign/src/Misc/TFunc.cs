namespace SelleZo.Rad.Web.UI.Functions
{
    /// <summary>A function of one argument (the data pager editor's checks of a field collection).</summary>
    public delegate TResult TFunc<T, TResult>(T arg);
}
