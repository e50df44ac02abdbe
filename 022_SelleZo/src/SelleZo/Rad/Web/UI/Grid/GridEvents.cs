/*
 * Defines the argument types and handler delegates that the grid passes to its event handlers: row
 * commands, sorting, detail-table binding, column reordering, group changes, drag and drop, and
 * batch edits. Command arguments wrap a CommandEventArgs together with the row that raised the
 * command. Several argument types carry a settable Canceled flag that handlers can set; the
 * raising code, not these types, decides whether to honour it. Batch-edit arguments can fire the
 * batch command back through a row, and a small helper decides which columns take part in batch
 * editing.
 */
using System;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    public class GridException : Exception
    {
        public GridException(string message)
            : base(message)
        {
        }
    }

    /// <summary>A command raised by a grid row: its name, argument and the row.</summary>
    public class GridCommandEventArgs : CommandEventArgs
    {
        /// <summary>
        /// The base CommandEventArgs copy constructor takes CommandName and CommandArgument from
        /// originalArgs, so this type adds only the row and the control that raised the command.
        /// </summary>
        public GridCommandEventArgs(GridItem item, object commandSource, CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            Item = item;
            CommandSource = commandSource;
        }

        public GridItem Item { get; private set; }
        public object CommandSource { get; private set; }
        public bool Canceled { get; set; }
    }

    public delegate void GridCommandEventHandler(object sender, GridCommandEventArgs e);

    public class GridSortCommandEventArgs : GridCommandEventArgs
    {
        /// <summary>
        /// Builds its own CommandEventArgs named RadGrid.SortCommandName with the sort expression
        /// as its argument, so code that reads CommandName sees a plain sort command.
        /// </summary>
        public GridSortCommandEventArgs(GridItem item, object commandSource, string sortExpression, GridSortOrder oldSortOrder, GridSortOrder newSortOrder)
            : base(item, commandSource, new CommandEventArgs(RadGrid.SortCommandName, sortExpression))
        {
            SortExpression = sortExpression;
            OldSortOrder = oldSortOrder;
            NewSortOrder = newSortOrder;
        }

        public string SortExpression { get; private set; }
        public GridSortOrder OldSortOrder { get; private set; }
        public GridSortOrder NewSortOrder { get; private set; }
    }

    public delegate void GridSortCommandEventHandler(object sender, GridSortCommandEventArgs e);

    public class GridDetailTableDataBindEventArgs : EventArgs
    {
        public GridDetailTableDataBindEventArgs(GridTableView detailTableView, GridTableView parentTableView)
        {
            DetailTableView = detailTableView;
            ParentTableView = parentTableView;
        }

        public GridTableView DetailTableView { get; private set; }
        public GridTableView ParentTableView { get; private set; }
    }

    public delegate void GridDetailTableDataBindEventHandler(object source, GridDetailTableDataBindEventArgs e);

    public class GridColumnsReorderEventArgs : EventArgs
    {
        public GridColumnsReorderEventArgs(GridColumn source, GridColumn target)
        {
            Source = source;
            Target = target;
        }

        public GridColumn Source { get; private set; }
        public GridColumn Target { get; private set; }
        public bool Canceled { get; set; }
    }

    public delegate void GridColumnsReorderEventHandler(object sender, GridColumnsReorderEventArgs e);

    public class GridGroupsChangingEventArgs : EventArgs
    {
        public GridGroupsChangingEventArgs(GridTableView tableView, GridGroupByExpression expression, GridGroupsChangingAction action)
        {
            TableView = tableView;
            Expression = expression;
            Action = action;
        }

        public GridTableView TableView { get; private set; }
        /// <summary>
        /// Unlike the other members, this setter is public, so a handler can swap the expression
        /// before the change is applied.
        /// </summary>
        public GridGroupByExpression Expression { get; set; }
        public GridGroupsChangingAction Action { get; private set; }
        public bool Canceled { get; set; }
    }

    public delegate void GridGroupsChangingEventHandler(object sender, GridGroupsChangingEventArgs e);

    /// <summary>Rows dragged and dropped onto a row of this or another grid.</summary>
    public class GridDragDropEventArgs : EventArgs
    {
        /// <summary>
        /// There is no constructor, so every member stays null or default until code in this
        /// assembly fills it through the internal setters.
        /// </summary>
        public System.Collections.Generic.List<GridDataItem> DraggedItems { get; internal set; }
        public GridDataItem DestDataItem { get; internal set; }
        public RadGrid DestinationGrid { get; internal set; }
        public GridTableView DestinationTableView { get; internal set; }
        public GridItemDropPosition DropPosition { get; internal set; }
        public string HtmlElement { get; internal set; }
    }

    public delegate void GridDragDropEventHandler(object sender, GridDragDropEventArgs e);

    /// <summary>
    /// A batch of client-side edits posted as one command; executing it raises BatchEditCommand
    /// on the grid through the row.
    /// </summary>
    public partial class GridBatchEditingEventArgs : EventArgs
    {
        public GridBatchEditingEventArgs(GridItem item, string commandArgument, bool isGlobalBatchEdit)
        {
            Item = item;
            CommandArgument = commandArgument;
            IsGlobalBatchEdit = isGlobalBatchEdit;
        }

        public GridItem Item { get; private set; }
        public string CommandArgument { get; private set; }
        public bool IsGlobalBatchEdit { get; private set; }

        /// <summary>
        /// Fires on the item passed in, not on Item, using the stored CommandArgument; a null item
        /// does nothing.
        /// </summary>
        public void ExecuteCommand(GridItem item)
        {
            if (item != null)
            {
                item.FireCommandEvent(RadGrid.BatchEditCommandName, CommandArgument);
            }
        }
    }

    internal static class GridBatchEditingHelper
    {
        /// <summary>Editable columns that are not read-only can be edited in batch mode.</summary>
        public static bool IsColumnEditable(GridColumn column)
        {
            // A null column, or one that is not a GridEditableColumn, gives null here, so the
            // method returns false.
            GridEditableColumn editable = column as GridEditableColumn;
            return editable != null && !editable.ReadOnly;
        }
    }
}
