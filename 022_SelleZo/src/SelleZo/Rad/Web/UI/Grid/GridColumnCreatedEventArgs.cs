using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A column the grid made itself from its records' properties (AutoGenerateColumns).</summary>
    public class GridColumnCreatedEventArgs : EventArgs
    {
        public GridColumnCreatedEventArgs(GridColumn column, GridTableView ownerTableView)
        {
            Column = column;
            OwnerTableView = ownerTableView;
        }

        public GridColumn Column { get; private set; }

        public GridTableView OwnerTableView { get; private set; }
    }

    public delegate void GridColumnCreatedEventHandler(object sender, GridColumnCreatedEventArgs e);

    public partial class RadGrid
    {
        /// <summary>
        /// One shared key object for all grids, so every instance stores this event's handlers
        /// under the same entry of its own Events list.
        /// </summary>
        private static readonly object EventColumnCreated = new object();

        /// <summary>Raised for each auto-generated column before the grid renders it.</summary>
        public event GridColumnCreatedEventHandler ColumnCreated
        {
            add { Events.AddHandler(EventColumnCreated, value); }
            remove { Events.RemoveHandler(EventColumnCreated, value); }
        }

        protected internal virtual void OnColumnCreated(GridColumnCreatedEventArgs e)
        {
            // Null when nobody has subscribed, and the event is then skipped.
            GridColumnCreatedEventHandler handler = (GridColumnCreatedEventHandler)Events[EventColumnCreated];
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
