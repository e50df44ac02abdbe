/*
 * Extends the stock GridView with three additions whose settings live in view state. When binding
 * yields no rows, it can show an empty table with a header row. It can add a separate pager table
 * hosting a Pager control. It can switch to right-to-left layout. CreateChildControls appends
 * these after the base rows and is where the Pager is created, so pager-related calls only reach a
 * Pager after child controls exist. The Pager's page-change event is re-raised to subscribers of
 * OnPagerIndexChanging.
 */
#region

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.WebControls

{
    public class GridView : System.Web.UI.WebControls.GridView
    {
        /// <summary>
        /// Stays null until CreateChildControls runs with ShowPager set, and is replaced by a new
        /// instance on each such run.
        /// </summary>
        protected Pager pager;

        [System.ComponentModel.Description("Enable or disable generating an empty table with headers if no data rows in source")]
        [System.ComponentModel.Category("Misc")]
        [System.ComponentModel.DefaultValue("true")]
        public bool ShowEmptyTable
        {
            get
            {
                // A missing view-state entry means the property was never set, so the empty table
                // is shown by default.
                object result = ViewState["ShowEmptyTable"];
                if (result == null)
                    return true;

                return (bool)result;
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
                object result = ViewState["EmptyTableRowText"];
                if (result == null)
                {
                    return "";
                }
                return result.ToString();
            }
            set
            {
                ViewState["EmptyTableRowText"] = value;
            }
        }

        public bool ShowPager
        {
            get { return ViewState.Get<bool>("ShowPager", false); }
            set { ViewState.Set<bool>("ShowPager", value); }
        }

        protected bool LeftToRight
        {
            get { return ViewState.Get<bool>("LeftToRight", true); }
            set { ViewState.Set<bool>("LeftToRight", value); pager.LeftToRight = value; }
        }

        public event EventHandler<GridViewPageEventArgs> OnPagerIndexChanging;

        /// <summary>
        /// Forwards the Pager's event to OnPagerIndexChanging subscribers, keeping the Pager as
        /// sender. Nothing happens when no one has subscribed.
        /// </summary>
        protected void OnPageIndexChange(object sender, GridViewPageEventArgs e)
        {
            if (OnPagerIndexChanging != null)
               OnPagerIndexChanging(sender, e);
        }

        /// <summary>
        /// Passes paging numbers to the Pager. It does nothing while no Pager exists, for example
        /// when ShowPager is false or before child controls are built.
        /// </summary>
        public virtual void UpdatePager(int pageIndex, int pageSize, int itemCount)
        {
            if (pager != null)
            {
                pager.PageIndex = pageIndex;
                pager.PageSize = pageSize;
                pager.ItemCount = itemCount;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only the rtl case writes a style. Left-to-right rendering relies on the inherited
            // direction.
            if (!LeftToRight)
                this.Style[HtmlTextWriterStyle.Direction] = "rtl";
        }


        protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding)
        {
            // The base builds the normal rows and returns the number of data rows. Everything
            // added below is appended to this control after them.
            int rowCount = base.CreateChildControls(dataSource, dataBinding);
            // Fields come from ColumnsGenerator when one is set, otherwise from Columns. They
            // drive the header cells and the ColumnSpan of the extra cells.
            DataControlField[] fields = GetFields();

            if (rowCount == 0 && ShowEmptyTable)
            {
                Table tbl = new Table();

                tbl.Attributes["id"] = this.ClientID;

                // Index -1 marks rows that are not bound to any data item. InitializeRow then
                // fills the header cells from the field list.
                GridViewRow header = base.CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
                this.InitializeRow(header, fields);
                tbl.Rows.Add(header);

                #region Empty table

                GridViewRow empty = new GridViewRow(-1, -1, DataControlRowType.EmptyDataRow, DataControlRowState.Normal);

                TableCell cell = new TableCell();
                // One cell spans every column, so 4 fields give a ColumnSpan of 4 and the message
                // fills the row.
                cell.ColumnSpan = fields.Length;
                cell.Width = Unit.Percentage(100);

                // Add text with.
                cell.Controls.Add(new LiteralControl(this.EmptyTableRowText));

                // Apply style from EmptyDataRowStyle;
                if (EmptyDataRowStyle != null)
                {
                    cell.ApplyStyle(EmptyDataRowStyle);
                }

                empty.Cells.Add(cell);
                tbl.Rows.Add(empty);

                #endregion

                this.Controls.Add(tbl);
            }

            if (ShowPager)
            {
                Table tblPager = new Table();
                tblPager.Width = Unit.Percentage(100);

                GridViewRow pagerRow = new GridViewRow(-1, -1, DataControlRowType.Pager, DataControlRowState.Normal);

                TableCell cell = new TableCell();
                cell.ColumnSpan = fields.Length;
                cell.Width = Unit.Percentage(100);

                // Apply style from PagerStyle;
                if (PagerStyle != null)
                {
                    cell.ApplyStyle(PagerStyle);
                }

                // A new Pager is made on each child-control build and wired to OnPageIndexChange,
                // so its page changes surface on this grid.
                pager = new Pager();
                pager.OnPageIndexChanging += new EventHandler<GridViewPageEventArgs>(OnPageIndexChange);
                cell.Controls.Add(pager);

                pagerRow.Cells.Add(cell);
                tblPager.Rows.Add(pagerRow);

                this.Controls.Add(tblPager);
            }

            return rowCount;
        }

        /// <summary>
        /// Copies the fields into a fresh array, giving callers a fixed snapshot of the columns at
        /// this moment.
        /// </summary>
        private DataControlField[] GetFields()
        {
            DataControlField[] fields = null;
            if (ColumnsGenerator != null)
            {
                System.Collections.ICollection collection = ColumnsGenerator.GenerateFields(this);
                if (collection != null)
                {
                    fields = new DataControlField[collection.Count];
                    collection.CopyTo(fields, 0);
                }
            }
            else
            {
                fields = new DataControlField[this.Columns.Count];
                this.Columns.CopyTo(fields, 0);
            }
            return fields;
        }

    }
}
