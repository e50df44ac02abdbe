using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq
{
    /// <summary>
    /// Utility class to present query results as a list and provide additional query functionality.
    /// </summary>
    public sealed class DataQueryView : EntityQueryView<IDataRow>, IDataQueryView
    {
        internal DataQueryView(DataQueryViewData query)
            : base(query)
        { }

        /// <summary>
        /// Supplies the data-row flavour of the paged view so paging a data query keeps rows typed
        /// as data rows.
        /// </summary>
        internal override PagedEntityQueryView<IDataRow> AsPaged()
        {
            return new PagedDataQueryView(this);
        }
    }
}
