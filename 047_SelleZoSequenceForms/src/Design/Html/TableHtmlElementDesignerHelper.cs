/*
 * Inserts rows and columns into an HTML table in a form designer while keeping rowspan and colspan
 * values consistent. Each static entry point wraps the table designer in a new
 * TableHtmlElementDesignerWrapper. That constructor reads the table's rows and cells from the
 * document, then pads the rows with placeholder cells so that a list position means the same grid
 * column in every row. The insert operations walk this grid slot by slot. They add real td/th
 * elements through the document designer, grow the spans of cells that straddle the new row or
 * column, and add placeholders so the grid stays aligned while they work. The grid lives only for
 * one call and nothing is kept between operations.
 */
namespace SelleZo.Sequence.Forms.Design.Html
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Web.UI.WebControls;

    internal static class TableHtmlElementDesignerHelper
    {
        /// <summary>
        /// The grid is rebuilt from the current document on every call, so earlier edits made
        /// through the designer are always picked up.
        /// </summary>
        internal static void InsertRowAbove(TableHtmlElementDesigner tableDesigner, TableRowHtmlElement rowElement)
        {
            TableHtmlElementDesignerWrapper tableDesignerWrapper = new TableHtmlElementDesignerWrapper(tableDesigner);
            tableDesignerWrapper.InsertRowAbove(rowElement);
        }

        internal static void InsertRowBelow(TableHtmlElementDesigner tableDesigner, TableRowHtmlElement rowElement)
        {
            TableHtmlElementDesignerWrapper tableDesignerWrapper = new TableHtmlElementDesignerWrapper(tableDesigner);
            tableDesignerWrapper.InsertRowBelow(rowElement);
        }

        internal static void InsertColumnToLeft(TableHtmlElementDesigner tableDesigner, TableCellHtmlElement cellDesigner)
        {
            TableHtmlElementDesignerWrapper tableDesignerWrapper = new TableHtmlElementDesignerWrapper(tableDesigner);
            tableDesignerWrapper.InsertColumnToLeft(cellDesigner);
        }

        internal static void InsertColumnToRight(TableHtmlElementDesigner tableDesigner, TableCellHtmlElement cellDesigner)
        {
            TableHtmlElementDesignerWrapper tableDesignerWrapper = new TableHtmlElementDesignerWrapper(tableDesigner);
            tableDesignerWrapper.InsertColumnToRight(cellDesigner);
        }

        internal static void InsertColumnToLeft(TableHtmlElementDesigner tableDesigner, TableRowHtmlElement rowElement)
        {
            TableHtmlElementDesignerWrapper tableDesignerWrapper = new TableHtmlElementDesignerWrapper(tableDesigner);
            tableDesignerWrapper.InsertColumnToLeft(rowElement);
        }

        internal static void InsertColumnToRight(TableHtmlElementDesigner tableDesigner, TableRowHtmlElement rowElement)
        {
            TableHtmlElementDesignerWrapper tableDesignerWrapper = new TableHtmlElementDesignerWrapper(tableDesigner);
            tableDesignerWrapper.InsertColumnToRight(rowElement);
        }

        /// <summary>
        /// Common view of one grid slot, so a row's Cells list can hold real cells and span
        /// placeholders side by side.
        /// </summary>
        private interface ITableCellHtml
        {
            int ColumnSpan { get; }
            int RowSpan { get; }
        }

        /// <summary>
        /// Base for the wrappers, exposing the designer's HTML element, its form element, owning
        /// document and designer id, all read through to the wrapped designer on each access.
        /// </summary>
        private abstract class HtmlElementDesignerWrapper
        {
            internal HtmlElementDesigner elementDesigner;

            protected HtmlElementDesignerWrapper(HtmlElementDesigner htmlElementDesigner)
            {
                this.elementDesigner = htmlElementDesigner;
            }

            internal HtmlElementDesigner ElementDesigner
            {
                get { return this.elementDesigner; }
            }

            internal virtual FormDocumentDesigner DocumentDesigner
            {
                get { return this.ElementDesigner.RootDesigner; }
            }

            internal virtual IFormElement FormElement
            {
                get { return this.HtmlElement.FormElement; }
            }

            internal HtmlElement HtmlElement
            {
                get { return this.ElementDesigner.HtmlElement; }
            }

            internal virtual IFormElement ParentElement
            {
                get { return this.FormElement.Parent; }
            }

            internal IFormDocument Document
            {
                get
                {
                    // Returns null instead of throwing when the HTML element has no form element.
                    if (this.FormElement != null)
                    {
                        return this.FormElement.Document;
                    }

                    return null;
                }
            }

            internal virtual string ElementId
            {
                get
                {
                    return this.FormElement.DesignerId;
                }
            }

            /// <summary>
            /// Copies the element's attributes into a new dictionary so a new row or cell can clone
            /// them. The internal designer-id attribute "__ds__id" is left out, matched
            /// case-insensitively through ToLower. Other attributes, including rowspan and colspan,
            /// are copied as they are.
            /// </summary>
            internal IDictionary<string, string> GetAttributes()
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                foreach (string att in this.FormElement.GetAttributeNames().Where(a => a.ToLower() != "__ds__id"))
                {
                    attributes.Add(att, this.FormElement.GetAttribute(att));
                }

                return attributes;
            }
        }

        [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "All wrappers elements are internal")]
        private class TableHtmlElementDesignerWrapper : HtmlElementDesignerWrapper
        {
            private List<TableRowHtmlElementDesignerWrapper> rows;

            /// <summary>
            /// GetRows must run before FixTable, because FixTable pads the row list that GetRows
            /// builds.
            /// </summary>
            internal TableHtmlElementDesignerWrapper(TableHtmlElementDesigner designer)
                : base(designer)
            {
                this.rows = this.GetRows();
                this.FixTable();
            }

            private List<TableRowHtmlElementDesignerWrapper> Rows
            {
                get { return this.rows; }
            }

            internal void InsertRowAbove(TableRowHtmlElement rowElement)
            {
                this.InsertRow(rowElement, FormElementLocation.Before);
            }

            internal void InsertRowBelow(TableRowHtmlElement rowElement)
            {
                this.InsertRow(rowElement, FormElementLocation.After);
            }

            internal void InsertColumnToLeft(TableCellHtmlElement cellElement)
            {
                this.InsertColumn(cellElement, FormElementLocation.Before);
            }

            internal void InsertColumnToLeft(TableRowHtmlElement rowElement)
            {
                this.InsertColumn(rowElement, FormElementLocation.Before);
            }

            internal void InsertColumnToRight(TableCellHtmlElement cellElement)
            {
                this.InsertColumn(cellElement, FormElementLocation.After);
            }

            internal void InsertColumnToRight(TableRowHtmlElement rowElement)
            {
                this.InsertColumn(rowElement, FormElementLocation.After);
            }

            /// <summary>
            /// Adds a row above or below rowElement and fills it slot by slot to mirror the
            /// reference row's grid. Each slot adds at most one entry, and in most cases exactly
            /// one, so a slot index in the reference row also indexes the matching slot of the new
            /// row. Nothing happens if the row is not part of this table.
            /// </summary>
            private void InsertRow(TableRowHtmlElement rowElement, FormElementLocation location)
            {
                TableRowHtmlElementDesignerWrapper row = Rows.FirstOrDefault(r => r.ElementId == rowElement.FormElement.DesignerId);
                if (row != null)
                {
                    int indexRow = this.GetRowIndex(row);
                    // Before puts the new row at the reference row's index, pushing it down; After
                    // puts it one past. The row's attributes are copied, except for id.
                    TableRowHtmlElementDesignerWrapper newRow = CreateTableRowFormElement(location == FormElementLocation.Before ? indexRow : indexRow + 1, row.GetAttributes());

                    for (int cid = 0; cid < row.Cells.Count; cid++)
                    {
                        if (row.Cells[cid] is DummyTableCellHtmlElementDesignerWrapper)
                        {
                            DummyTableCellHtmlElementDesignerWrapper dummyCell = (DummyTableCellHtmlElementDesignerWrapper)row.Cells[cid];
                            // A vertical placeholder means a cell from a row above spans into this
                            // row. The new row also falls under that span, so the spanning cell
                            // grows by one.
                            if (dummyCell.Orientation == Orientation.Vertical)
                            {
                                // A cell spanning several columns leaves several vertical
                                // placeholders in this row. The check keeps its rowspan from being
                                // raised once per placeholder.
                                if (!newRow.Cells.OfType<DummyTableCellHtmlElementDesignerWrapper>().Any(d => d.ReferenceTableCell == dummyCell.ReferenceTableCell))
                                {
                                    dummyCell.ReferenceTableCell.RowSpan++;
                                }

                                newRow.CreateDummyCell(dummyCell.ReferenceTableCell, Orientation.Vertical);
                            }
                            else
                            {
                                // Reference cell could be a dummy cell so it has to copy from the real cell
                                int realIndex = row.GetCellIndex(dummyCell.ReferenceTableCell);
                                // IndexOf gives -1 when the Before branch has already moved the
                                // spanning reference cell out of this row.
                                if (realIndex < 0)
                                {
                                    // The reference cell was moved up into the new row, where it is
                                    // the last real cell added so far.
                                    realIndex = newRow.Cells.FindLastIndex(c => c is TableCellHtmlElementDesignerWrapper);
                                }

                                // The new row gets a horizontal placeholder that points at its own
                                // copy of the wide cell, not at the original. For example, [A
                                // colspan=2, placeholder, B] becomes [A', placeholder of A', B'].
                                if (newRow.Cells[realIndex] is TableCellHtmlElementDesignerWrapper)
                                {
                                    newRow.CreateDummyCell((TableCellHtmlElementDesignerWrapper)newRow.Cells[realIndex], Orientation.Horizontal);
                                }
                            }

                            continue;
                        }

                        TableCellHtmlElementDesignerWrapper cell = row.Cells[cid] as TableCellHtmlElementDesignerWrapper;
                        // A cell covering only this row is copied as a fresh th or td of the same
                        // kind, carrying its attributes, including any colspan.
                        if (cell.RowSpan <= 1)
                        {
                            if (cell.HtmlElement is TableHeaderCellHtmlElement)
                            {
                                newRow.CreateHeaderTableCellFormElement(cell.GetAttributes());
                            }
                            else
                            {
                                newRow.CreateDataTableCellFormElement(cell.GetAttributes());
                            }

                            continue;
                        }

                        // A cell that spans down from the reference row must stay at the top of
                        // its span. When the new row goes above it, the cell itself is moved up
                        // into the new row.
                        if (location == FormElementLocation.Before)
                        {
                            int realIndex = row.GetCellIndex(cell);
                            string referenceElementId = newRow.ElementId;
                            var formLocation = FormElementLocation.FirstChild;
                            // The moved element goes right after the last real cell already placed
                            // to its left in the new row, or becomes the row's first child if
                            // there is none. Placeholders have no element to anchor to.
                            if (realIndex > 0)
                            {
                                var targetCell = newRow.Cells.Take(realIndex).OfType<TableCellHtmlElementDesignerWrapper>().LastOrDefault();
                                if (targetCell != null)
                                {
                                    referenceElementId = targetCell.ElementId;
                                    formLocation = FormElementLocation.After;
                                }
                            }

                            IFormElement movedElement = this.DocumentDesigner.MoveElement(cell.ElementId, string.Empty, 0, referenceElementId, formLocation).FirstOrDefault();
                            TableCellHtmlElementDesignerWrapper newCell = null;
                            // The moved element gets a new wrapper whose Parent is the new row,
                            // matching its place in the document.
                            if (movedElement.Designer is TableDataCellHtmlElementDesigner)
                            {
                                newCell = new TableCellHtmlElementDesignerWrapper((TableDataCellHtmlElementDesigner)movedElement.Designer, newRow);
                            }
                            else if (movedElement.Designer is TableHeaderCellHtmlElementDesigner)
                            {
                                newCell = new TableCellHtmlElementDesignerWrapper((TableHeaderCellHtmlElementDesigner)movedElement.Designer, newRow);
                            }

                            newRow.Cells.Add(newCell);
                            newCell.RowSpan++;
                            // The old slot is replaced by a vertical placeholder at the same
                            // index, so the reference row's slot count and the loop bound stay the
                            // same.
                            row.Cells.Remove(row.Cells[realIndex]);
                            row.CreateDummyCell(realIndex, newCell, Orientation.Vertical);

                            continue;
                        }

                        // Inserting below a cell that spans down: the new row only records the
                        // span, and the cell's rowspan grows by one.
                        newRow.CreateDummyCell(cell, Orientation.Vertical);
                        cell.RowSpan++;
                    }
                }
            }

            /// <summary>
            /// Inserting a column beside a whole row means beside its last real cell (After) or its
            /// first real cell (Before). Placeholders are skipped because they have no element.
            /// </summary>
            private void InsertColumn(TableRowHtmlElement rowElement, FormElementLocation location)
            {
                TableRowHtmlElementDesignerWrapper row = Rows.FirstOrDefault(r => r.ElementId == rowElement.FormElement.DesignerId);
                if (row != null)
                {
                    if (location == FormElementLocation.After)
                    {
                        var lastCell = row.Cells.OfType<TableCellHtmlElementDesignerWrapper>().LastOrDefault();
                        this.InsertColumn(lastCell.CellHtmlElement, location);
                        return;
                    }

                    if (location == FormElementLocation.Before)
                    {
                        var firstCell = row.Cells.OfType<TableCellHtmlElementDesignerWrapper>().FirstOrDefault();
                        this.InsertColumn(firstCell.CellHtmlElement, location);
                        return;
                    }
                }
            }

            /// <summary>
            /// Adds one grid column beside cellElement, visiting every row in top-down order. Rows
            /// with fewer slots than the target column are left unchanged. Nothing happens if the
            /// cell is not part of this table.
            /// </summary>
            private void InsertColumn(TableCellHtmlElement cellElement, FormElementLocation location)
            {
                TableCellHtmlElementDesignerWrapper cell = this.rows.SelectMany(t => t.Cells).OfType<TableCellHtmlElementDesignerWrapper>().FirstOrDefault(c => c.ElementId == cellElement.FormElement.DesignerId);
                if (cell != null)
                {
                    int indexColumn = cell.Parent.GetCellIndex(cell);
                    if (location == FormElementLocation.After)
                    {
                        // For After, the anchor moves to the rightmost slot the cell covers. For
                        // example, a cell at slot 1 with colspan 3 gives anchor slot 3, and the
                        // new column goes at slot 4.
                        indexColumn += cell.ColumnSpan - 1;
                    }

                    foreach (TableRowHtmlElementDesignerWrapper row in this.Rows)
                    {
                        if (indexColumn < row.Cells.Count)
                        {
                            int columnIndex = location == FormElementLocation.Before ? indexColumn : indexColumn + 1;
                            if (row.Cells[indexColumn] is DummyTableCellHtmlElementDesignerWrapper)
                            {
                                DummyTableCellHtmlElementDesignerWrapper dummyCell = (DummyTableCellHtmlElementDesignerWrapper)row.Cells[indexColumn];
                                // A cell from a row above spans down into this slot. That row was
                                // handled earlier in the loop, so its new cell sits right beside
                                // the spanning cell (left for Before, right for After). It carries
                                // the copied rowspan, and this row gets a placeholder for it.
                                if (dummyCell.Orientation == Orientation.Vertical)
                                {
                                    TableRowHtmlElementDesignerWrapper parent = dummyCell.ReferenceTableCell.Parent;
                                    int index = parent.GetCellIndex(dummyCell.ReferenceTableCell);
                                    ITableCellHtml refCell = parent.Cells[index + (location == FormElementLocation.Before ? -1 : 1)];
                                    if (refCell is TableCellHtmlElementDesignerWrapper)
                                    {
                                        row.CreateDummyCell(columnIndex, (TableCellHtmlElementDesignerWrapper)refCell, Orientation.Vertical);
                                    }
                                }
                                else
                                {
                                    // The anchor slot lies inside a wider cell's span, so the new
                                    // column widens that cell rather than adding an element.
                                    row.CreateDummyCell(columnIndex, dummyCell.ReferenceTableCell, Orientation.Horizontal);
                                    dummyCell.ReferenceTableCell.ColumnSpan++;
                                }

                                continue;
                            }

                            if (row.Cells[indexColumn] is TableCellHtmlElementDesignerWrapper)
                            {
                                TableCellHtmlElementDesignerWrapper currentCell = (TableCellHtmlElementDesignerWrapper)row.Cells[indexColumn];
                                // A cell already spanning several columns takes the new column by
                                // widening, plus a placeholder slot, and no element is added.
                                if (currentCell.ColumnSpan > 1)
                                {
                                    currentCell.ColumnSpan++;
                                    row.CreateDummyCell(location == FormElementLocation.After ? columnIndex : columnIndex + 1, currentCell, Orientation.Vertical);
                                    continue;
                                }

                                if (currentCell.HtmlElement is TableHeaderCellHtmlElement)
                                {
                                    // A single-column cell is copied as a th or td of the same
                                    // kind at the insertion slot, with its attributes.
                                    row.CreateHeaderTableCellFormElement(columnIndex, currentCell.GetAttributes());
                                }
                                else
                                {
                                    row.CreateDataTableCellFormElement(columnIndex, currentCell.GetAttributes());
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns -1 when the wrapper is not in this table's row list.
            /// </summary>
            private int GetRowIndex(TableRowHtmlElementDesignerWrapper row)
            {
                return this.Rows.IndexOf(row);
            }

            /// <summary>
            /// GetElementContent is read as returning the element's whole subtree. A row that lies
            /// within the content of a row already collected is skipped, so only this table's own
            /// rows are kept. This relies on each row being listed before the elements inside it.
            /// </summary>
            private List<TableRowHtmlElementDesignerWrapper> GetRows()
            {
                IEnumerable<IFormElement> childs = this.Document.GetElementContent(this.FormElement).Where(t => t.Designer is TableRowHtmlElementDesigner);
                List<string> rowWithoutDesigners = new List<string>();
                List<TableRowHtmlElementDesignerWrapper> rowElements = new List<TableRowHtmlElementDesignerWrapper>();
                foreach (IFormElement row in childs)
                {
                    if (rowWithoutDesigners.Contains(row.DesignerId))
                    {
                        continue;
                    }

                    rowElements.Add(new TableRowHtmlElementDesignerWrapper((TableRowHtmlElementDesigner)row.Designer));
                    rowWithoutDesigners.AddRange(this.Document.GetElementContent(row).Select(e => e.DesignerId));
                }

                return rowElements;
            }

            /// <summary>
            /// Turns the rows into a rectangular-style grid by inserting placeholders for every
            /// slot covered by a span. It goes column by column, across all rows. The while
            /// condition is checked again each pass, so slots added by padding are also visited.
            /// Placeholders themselves are skipped, so spans are never expanded twice.
            /// </summary>
            private void FixTable()
            {
                int indexColumn = 0;
                while (this.Rows.Any(r => r.Cells.Count > indexColumn))
                {
                    for (int indexRow = 0; indexRow < this.Rows.Count; indexRow++)
                    {
                        TableRowHtmlElementDesignerWrapper row = this.Rows[indexRow];
                        if (row.Cells.Count > indexColumn)
                        {
                            ITableCellHtml cell = row.Cells[indexColumn];

                            if (cell is DummyTableCellHtmlElementDesignerWrapper)
                            {
                                continue;
                            }

                            // Rowspan example: row0 [A rowspan=2, B] and row1 [C]. At column 0,
                            // row1 gets a vertical placeholder for A, giving [phA, C]. With
                            // colspan 2 as well, row1 gets two placeholders, one per covered
                            // column.
                            if (cell.RowSpan > 1)
                            {
                                for (int spanIndex = indexRow + 1; spanIndex < indexRow + cell.RowSpan; spanIndex++)
                                {
                                    if (spanIndex < this.Rows.Count)
                                    {
                                        for (int i = 0; i < cell.ColumnSpan; i++)
                                        {
                                            int columnIndex = indexColumn + i;
                                            // The insert position is clamped to the row's length,
                                            // so a short row gets its placeholders appended rather
                                            // than causing an out-of-range insert.
                                            if (columnIndex > this.Rows[spanIndex].Cells.Count)
                                            {
                                                columnIndex = this.Rows[spanIndex].Cells.Count;
                                            }

                                            // Spans that run past the last row are ignored by the
                                            // bound check above.
                                            this.Rows[spanIndex].Cells.Insert(columnIndex, new DummyTableCellHtmlElementDesignerWrapper((TableCellHtmlElementDesignerWrapper)cell, Orientation.Vertical));
                                        }
                                    }
                                }
                            }

                            // Colspan padding goes right after the cell in its own row. For
                            // example, A colspan=3 at slot 0 adds horizontal placeholders at slots
                            // 1 and 2.
                            if (cell.ColumnSpan > 1)
                            {
                                for (int spanIndex = indexColumn + 1; spanIndex < indexColumn + cell.ColumnSpan; spanIndex++)
                                {
                                    row.Cells.Insert(spanIndex, new DummyTableCellHtmlElementDesignerWrapper((TableCellHtmlElementDesignerWrapper)cell, Orientation.Horizontal));
                                }
                            }
                        }
                    }

                    indexColumn++;
                }
            }

            /// <summary>
            /// Appends a row at the end of the table with no copied attributes.
            /// </summary>
            private TableRowHtmlElementDesignerWrapper CreateTableRowFormElement()
            {
                return CreateTableRowFormElement(Rows.Count, null);
            }

            /// <summary>
            /// Index 0 makes the new tr the first child of the table element. Any other index
            /// places it after the element of row index-1. The wrapper is then inserted into Rows
            /// at the same index so the list keeps document order.
            /// </summary>
            private TableRowHtmlElementDesignerWrapper CreateTableRowFormElement(int index, IDictionary<string, string> attributes)
            {
                TableRowHtmlElementDesignerWrapper tableRowHtmlElement = null;
                if (index == 0)
                {
                    tableRowHtmlElement = TableRowHtmlElementDesignerWrapper.Create(this.DocumentDesigner, this.FormElement, FormElementLocation.FirstChild, attributes, this);
                }
                else
                {
                    tableRowHtmlElement = TableRowHtmlElementDesignerWrapper.Create(this.DocumentDesigner, Rows[index - 1].FormElement, FormElementLocation.After, attributes, this);
                }

                this.Rows.Insert(index, tableRowHtmlElement);
                if (attributes != null)
                {
                    foreach (KeyValuePair<string, string> attribute in attributes)
                    {
                        // The id is not copied, so the new row does not take the source row's id.
                        if (!attribute.Key.Equals("id", StringComparison.OrdinalIgnoreCase))
                        {
                            tableRowHtmlElement.HtmlElement.FormElement.SetAttribute(attribute.Key, attribute.Value);
                        }
                    }
                }

                return tableRowHtmlElement;
            }
        }

        [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "All wrappers elements are internal")]
        private class TableRowHtmlElementDesignerWrapper : HtmlElementDesignerWrapper
        {
            private List<ITableCellHtml> cells;

            internal TableRowHtmlElementDesignerWrapper(TableRowHtmlElementDesigner designer)
                : base(designer)
            {
                this.cells = this.GetCells();
            }

            internal static TableRowHtmlElementDesignerWrapper Create(FormDocumentDesigner designer, IFormElement referenceElement, FormElementLocation location, TableHtmlElementDesignerWrapper parent)
            {
                return TableRowHtmlElementDesignerWrapper.Create(designer, referenceElement, location, null, parent);
            }

            internal static TableRowHtmlElementDesignerWrapper Create(FormDocumentDesigner designer, IFormElement referenceElement, FormElementLocation location, IDictionary<string, string> attributes, TableHtmlElementDesignerWrapper parent)
            {
                // Adds an empty tr relative to the reference element and wraps the first returned
                // element that has a row designer. A new row therefore starts with no cells.
                return new TableRowHtmlElementDesignerWrapper((TableRowHtmlElementDesigner)designer.AddElementsToDocument("<tr></tr>", string.Empty, 0, referenceElement.DesignerId, location).FirstOrDefault(t => t.Designer is TableRowHtmlElementDesigner).Designer);
            }

            internal List<ITableCellHtml> Cells
            {
                get { return this.cells; }
            }

            /// <summary>
            /// Appends a placeholder to the end of the row.
            /// </summary>
            internal DummyTableCellHtmlElementDesignerWrapper CreateDummyCell(TableCellHtmlElementDesignerWrapper referenceCell, Orientation orientation)
            {
                return CreateDummyCell(this.Cells.Count, referenceCell, orientation);
            }

            /// <summary>
            /// Only the in-memory slot list changes. No element is added to the document.
            /// </summary>
            internal DummyTableCellHtmlElementDesignerWrapper CreateDummyCell(int index, TableCellHtmlElementDesignerWrapper referenceCell, Orientation orientation)
            {
                DummyTableCellHtmlElementDesignerWrapper dummyWrapper = new DummyTableCellHtmlElementDesignerWrapper(referenceCell, orientation);
                this.Cells.Insert(index, dummyWrapper);
                return dummyWrapper;
            }

            internal TableCellHtmlElementDesignerWrapper CreateDataTableCellFormElement(IDictionary<string, string> attributes)
            {
                return CreateTableCellFormElement(this.Cells.Count, attributes, false);
            }

            internal TableCellHtmlElementDesignerWrapper CreateDataTableCellFormElement(int index, IDictionary<string, string> attributes)
            {
                return CreateTableCellFormElement(index, attributes, false);
            }

            internal TableCellHtmlElementDesignerWrapper CreateHeaderTableCellFormElement(IDictionary<string, string> attributes)
            {
                return CreateTableCellFormElement(this.Cells.Count, attributes, true);
            }

            internal TableCellHtmlElementDesignerWrapper CreateHeaderTableCellFormElement(int index, IDictionary<string, string> attributes)
            {
                return CreateTableCellFormElement(index, attributes, true);
            }

            /// <summary>
            /// The document position is taken from the last real cell before the target slot, or is
            /// the row's first child if there is none. For example, with [A, phA, B] and index 2,
            /// the new cell goes after A in the document. It lands at list slot 2, giving [A, phA,
            /// new, B].
            /// </summary>
            private TableCellHtmlElementDesignerWrapper CreateTableCellFormElement(int index, IDictionary<string, string> attributes, bool isHeaderCell)
            {
                IFormElement referenceElement = this.FormElement;
                FormElementLocation location = FormElementLocation.FirstChild;
                if (index > 0)
                {
                    TableCellHtmlElementDesignerWrapper previousSibling = this.Cells.Take(index).OfType<TableCellHtmlElementDesignerWrapper>().LastOrDefault();
                    if (previousSibling != null)
                    {
                        referenceElement = previousSibling.FormElement;
                        location = FormElementLocation.After;
                    }
                }

                TableCellHtmlElementDesignerWrapper newCell = isHeaderCell ? TableCellHtmlElementDesignerWrapper.CreateHeaderCell(this.DocumentDesigner, referenceElement, location, this) : TableCellHtmlElementDesignerWrapper.CreateCell(this.DocumentDesigner, referenceElement, location, this);
                if (attributes != null)
                {
                    foreach (KeyValuePair<string, string> attribute in attributes)
                    {
                        // The id is not copied, so a cloned cell does not take its source's id.
                        if (!attribute.Key.Equals("id", StringComparison.OrdinalIgnoreCase))
                        {
                            newCell.FormElement.SetAttribute(attribute.Key, attribute.Value);
                        }
                    }
                }

                this.Cells.Insert(index, newCell);
                return (newCell);
            }

            /// <summary>
            /// Matches by reference because the wrappers do not override Equals. Returns -1 when
            /// absent.
            /// </summary>
            internal int GetCellIndex(ITableCellHtml cell)
            {
                return this.Cells.IndexOf(cell);
            }

            /// <summary>
            /// Collects the row's td and th children. A cell found within the content of a cell
            /// already collected is skipped, so only this row's own cells are kept.
            /// </summary>
            private List<ITableCellHtml> GetCells()
            {
                IEnumerable<IFormElement> childs = this.Document.GetElementContent(this.FormElement).Where(t => t.Designer is TableDataCellHtmlElementDesigner || t.Designer is TableHeaderCellHtmlElementDesigner);
                List<string> rowWithoutDesigners = new List<string>();
                List<ITableCellHtml> cellElements = new List<ITableCellHtml>();
                foreach (IFormElement cell in childs)
                {
                    if (rowWithoutDesigners.Contains(cell.DesignerId))
                    {
                        continue;
                    }

                    if (cell.Designer is TableDataCellHtmlElementDesigner)
                    {
                        cellElements.Add(new TableCellHtmlElementDesignerWrapper((TableDataCellHtmlElementDesigner)cell.Designer, this));
                        rowWithoutDesigners.AddRange(this.Document.GetElementContent(cell).Select(e => e.DesignerId));
                    }
                    else if (cell.Designer is TableHeaderCellHtmlElementDesigner)
                    {
                        cellElements.Add(new TableCellHtmlElementDesignerWrapper((TableHeaderCellHtmlElementDesigner)cell.Designer, this));
                        rowWithoutDesigners.AddRange(this.Document.GetElementContent(cell).Select(e => e.DesignerId));
                    }
                }

                return cellElements;
            }
        }

        [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "All wrappers elements are internal")]
        private class TableCellHtmlElementDesignerWrapper : HtmlElementDesignerWrapper, ITableCellHtml
        {
            private TableRowHtmlElementDesignerWrapper parent;

            internal TableCellHtmlElementDesignerWrapper(TableDataCellHtmlElementDesigner designer, TableRowHtmlElementDesignerWrapper parent)
                : base(designer)
            {
                this.parent = parent;
            }

            internal TableCellHtmlElementDesignerWrapper(TableHeaderCellHtmlElementDesigner designer, TableRowHtmlElementDesignerWrapper parent)
                : base(designer)
            {
                this.parent = parent;
            }

            internal static TableCellHtmlElementDesignerWrapper CreateCell(FormDocumentDesigner designer, IFormElement referenceElement, FormElementLocation location, TableRowHtmlElementDesignerWrapper parent)
            {
                // Adds a td holding a non-breaking space, placed relative to the reference
                // element, and wraps it.
                return new TableCellHtmlElementDesignerWrapper((TableDataCellHtmlElementDesigner)designer.AddElementsToDocument("<td>&nbsp;</td>", string.Empty, 0, referenceElement.DesignerId, location).FirstOrDefault(c => c.Designer is TableDataCellHtmlElementDesigner).Designer, parent);
            }

            internal static TableCellHtmlElementDesignerWrapper CreateHeaderCell(FormDocumentDesigner designer, IFormElement referenceElement, FormElementLocation location, TableRowHtmlElementDesignerWrapper parent)
            {
                return new TableCellHtmlElementDesignerWrapper((TableHeaderCellHtmlElementDesigner)designer.AddElementsToDocument("<th>&nbsp;</th>", string.Empty, 0, referenceElement.DesignerId, location).FirstOrDefault(c => c.Designer is TableHeaderCellHtmlElementDesigner).Designer, parent);
            }

            /// <summary>
            /// Reads the rowspan attribute text. A missing or non-numeric value counts as 1. The
            /// setter writes the number back as decimal text.
            /// </summary>
            internal int RowSpan
            {
                get
                {
                    int rowSpan;
                    if (Int32.TryParse(this.CellHtmlElement.RowSpan, out rowSpan))
                    {
                        return rowSpan;
                    }

                    return 1;
                }

                set
                {
                    this.CellHtmlElement.RowSpan = value.ToString();
                }
            }

            /// <summary>
            /// Null when the wrapped element is not a table cell element.
            /// </summary>
            internal TableCellHtmlElement CellHtmlElement
            {
                get { return this.HtmlElement as TableCellHtmlElement; }
            }

            /// <summary>
            /// Same parsing rule as RowSpan, applied to colspan.
            /// </summary>
            internal int ColumnSpan
            {
                get
                {
                    int columnSpan;
                    if (Int32.TryParse(this.CellHtmlElement.ColSpan, out columnSpan))
                    {
                        return columnSpan;
                    }

                    return 1;
                }

                set { this.CellHtmlElement.ColSpan = value.ToString(); }
            }

            internal TableRowHtmlElementDesignerWrapper Parent
            {
                get { return this.parent; }
            }

            int ITableCellHtml.ColumnSpan
            {
                get { return this.ColumnSpan; }
            }

            int ITableCellHtml.RowSpan
            {
                get { return this.RowSpan; }
            }
        }

        [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "All wrappers elements are internal")]
        private class DummyTableCellHtmlElementDesignerWrapper : ITableCellHtml
        {
            private TableCellHtmlElementDesignerWrapper referenceTableCell;
            private Orientation orientation;

            internal DummyTableCellHtmlElementDesignerWrapper(TableCellHtmlElementDesignerWrapper referenceTableCell, Orientation orientation)
            {
                this.referenceTableCell = referenceTableCell;
                this.orientation = orientation;
            }

            internal TableCellHtmlElementDesignerWrapper ReferenceTableCell
            {
                get { return this.referenceTableCell; }
            }

            internal Orientation Orientation
            {
                get { return this.orientation; }
            }

            int ITableCellHtml.ColumnSpan
            {
                get { return 1; }
            }

            int ITableCellHtml.RowSpan
            {
                get { return 1; }
            }
        }
    }
}
