using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// Represents container for all GridTableView objects.
    /// </summary>
    public class GridTableViewCollection : Rad.Web.UI.GridTableViewCollection
    {
        /// <summary>
        /// Initializes a new empty instance of the <see cref="GridTableViewCollection"/> class.
        /// </summary>
        public GridTableViewCollection()
            : base((Rad.Web.UI.RadGrid)null, (Rad.Web.UI.GridTableView)null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridTableViewCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner grid.</param>
        /// <param name="ownerTableView">The owner table view.</param>
        public GridTableViewCollection(Grid owner, GridTableView ownerTableView)
            : base(owner, ownerTableView)
        { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GridTableViewCollection"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public GridTableViewCollection(GridTableViewCollection value)
            : base(value)
		{ }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridTableViewCollection"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public GridTableViewCollection(GridTableView[] value)
            : base(value)
		{ }

    }
}
