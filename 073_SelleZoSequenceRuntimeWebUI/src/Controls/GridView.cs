using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI.Controls
{
    /// <summary>
    /// A GridView that, when ShowEmptyTable is on, still renders its column headers plus one row of
    /// text when there are no data rows.
    /// </summary>
    public class GridView : System.Web.UI.WebControls.GridView
    {
        [System.ComponentModel.Description("Enable or disable generating an empty table with headers if no data rows in source")]
        [System.ComponentModel.Category("Misc")]
        [System.ComponentModel.DefaultValue("true")]
        public bool ShowEmptyTable
        {
            // Defaults to true when nothing has been stored.
            get
            {
                Object b = ViewState["ShowEmptyTable"];

                if (b == null)
                    return true;
                else
                    return (Boolean)b;
            }
            set
            {
                ViewState["ShowEmptyTable"] = value;
            }
        }

        [System.ComponentModel.Description("Text to display in empty data row")]
        [System.ComponentModel.Category("Misc")]
        [System.ComponentModel.DefaultValue("")]
        public string EmptyTableRowText
        {
            get
            {
                Object o = ViewState["EmptyTableRowText"];
                if (o == null)
                    return "";
                else return o.ToString();
            }
            set
            {
                ViewState["EmptyTableRowText"] = value;
            }
        }

        /// <summary>
        /// The base method builds the normal rows first. Only when it produced none is the header
        /// and text table added.
        /// </summary>
        protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding)
        {
            int numRows = base.CreateChildControls(dataSource, dataBinding);

            //no data rows created, create empty table if enabled
            if (numRows == 0 && ShowEmptyTable)
            {
                //Create the table
                Table emptyTable = new Table();
                // Uses the grid's own ID so that client script and CSS that target the grid also
                // find the empty table.
                emptyTable.Attributes["id"] = this.ID;

                //Create a header row
                GridViewRow headerRow = base.CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);

                // Every column field is copied so the header shows all the columns, whether they
                // are visible or not.
                DataControlField[] fields = new DataControlField[Columns.Count];
                Columns.CopyTo(fields, 0);

                //Initialize header columns with fields
                InitializeRow(headerRow, fields);

                //Add header row to table
                emptyTable.Rows.Add(headerRow);

                //Create an emptydata row
                GridViewRow emptyDataRow = new GridViewRow(-1, -1, DataControlRowType.EmptyDataRow, DataControlRowState.Normal);
                TableCell emptyDataCell = new TableCell();

                //Span the row the column width of the table
                //this ensures we can set the width to 100%
                emptyDataCell.ColumnSpan = Columns.Count;
                emptyDataCell.Width = Unit.Percentage(100);

                emptyDataCell.Controls.Add(new LiteralControl(EmptyTableRowText));
                // Set emptyrow style
                if (EmptyDataRowStyle != null)
                {
                    emptyDataCell.ApplyStyle(EmptyDataRowStyle);
                }

                //Add the cell to the row
                emptyDataRow.Cells.Add(emptyDataCell);
                //Add the row to the table
                emptyTable.Rows.Add(emptyDataRow);

                //Add the table to the control collection of the gridview
                Controls.Add(emptyTable);
            }

            return numRows;
        }
    }
}
