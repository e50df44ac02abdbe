/*
 * Gives an export the text of a grid cell: the cell's own Text if it has any, otherwise the joined
 * text of its direct child controls.
 */
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI.Grid.Export
{
    /// <summary>Reads the text of a table view's cells for an export.</summary>
    public class TableViewExporter
    {
        /// <summary>
        /// Wraps the three options in a new GridExportSettings and passes it to the other
        /// constructor.
        /// </summary>
        public TableViewExporter(GridTableView tableView, string fileName, bool dataOnly, bool ignorePaging)
            : this(tableView, new GridExportSettings { FileName = fileName, ExportOnlyData = dataOnly, IgnorePaging = ignorePaging })
        {
        }

        public TableViewExporter(GridTableView tableView, GridExportSettings settings)
        {
            TableView = tableView;
            Settings = settings;
        }

        public GridTableView TableView { get; private set; }

        public GridExportSettings Settings { get; private set; }

        internal string GetCellText(object dataItem, TableCell cell)
        {
            // A null cell yields an empty string rather than an exception.
            return cell == null ? string.Empty : ExtractTextFromCellControls(dataItem, cell);
        }

        /// <summary>The cell's text (as HTML), or else the text of the text controls in it.</summary>
        protected virtual string ExtractTextFromCellControls(object dataItem, TableCell cell)
        {
            // Cell.Text is returned unchanged, so HTML entities and tags in it stay as they are.
            if (!string.IsNullOrEmpty(cell.Text))
            {
                return cell.Text;
            }
            StringBuilder text = new StringBuilder();
            // Only direct children implementing ITextControl count, joined with no separator: a
            // Label "A" then a Literal "B" give "AB".
            foreach (Control control in cell.Controls)
            {
                ITextControl textControl = control as ITextControl;
                if (textControl != null)
                {
                    text.Append(textControl.Text);
                }
            }
            return text.ToString();
        }
    }
}
