/*
 * Paged view specialised to IDataRow elements, adding only constructors that pass through to the
 * generic paged view.
 */
namespace SelleZo.Sequence.Linq
{
    public sealed class PagedDataQueryView : PagedEntityQueryView<IDataRow>
    {
        internal PagedDataQueryView(DataQueryViewData query)
            : base(query)
        {
        }

        internal PagedDataQueryView(DataQueryView view)
            : base(view)
        {
        }
    }
}
