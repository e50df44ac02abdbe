/*
 * Designers for table, row, data-cell and header-cell elements. Each one changes only the default
 * hints it inherits. The row and cell designers search up the element tree for the nearest
 * enclosing table designer. When they find one, they put an action list of insert commands ahead
 * of any lists from extensions, and each command passes the table and the row or cell to
 * TableHtmlElementDesignerHelper. The header-cell designer adds no such list.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a designer for a &lt;table&gt; element: moved, resized and nested into.
    /// </summary>
    internal class TableHtmlElementDesigner : HtmlElementDesigner<HtmlElement>
    {
        internal TableHtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Without extensions, a table can be resized in both directions, moved, and have children.
        /// </summary>
        protected override bool DefaultAllowResize
        {
            get { return true; }
        }

        protected override bool DefaultAllowMove
        {
            get { return true; }
        }

        protected override bool DefaultCanHaveChildren
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Represents a designer for a &lt;tr&gt; element. Its action list inserts rows and columns
    /// through <see cref="TableHtmlElementDesignerHelper"/>.
    /// </summary>
    internal class TableRowHtmlElementDesigner : HtmlElementDesigner<TableRowHtmlElement>
    {
        internal TableRowHtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        protected override bool DefaultCanHaveChildren
        {
            get { return true; }
        }

        protected internal override bool HasActionList
        {
            // Being inside a table is enough for true, even when the base would return false for
            // lack of extensions.
            get { return FindTableDesigner(this) != null || base.HasActionList; }
        }

        protected internal override IList<DesignerActionListWrapper> ActionLists
        {
            get
            {
                // The base returns a new list, so inserting at index 0 puts the table commands
                // first without changing any other read.
                IList<DesignerActionListWrapper> lists = base.ActionLists;
                TableHtmlElementDesigner table = FindTableDesigner(this);
                if (table != null)
                {
                    // The cast holds because the generic base always creates a TableRowHtmlElement
                    // for this designer.
                    lists.Insert(0, new DesignerActionListWrapper(new TableRowActionList(table, (TableRowHtmlElement)this.HtmlElement)));
                }
                return lists;
            }
        }

        /// <summary>
        /// The table of a row or cell: the nearest enclosing &lt;table&gt; element's designer.
        /// </summary>
        internal static TableHtmlElementDesigner FindTableDesigner(FormElementDesigner designer)
        {
            // The search starts at the parent, so a designer never finds itself. Ancestors whose
            // designer is not a table designer are skipped, so with nested tables the inner one is
            // found. If no ancestor is a table, the result is null.
            IFormElement parent = designer.FormElement.Parent;
            while (parent != null)
            {
                TableHtmlElementDesigner table = parent.Designer as TableHtmlElementDesigner;
                if (table != null)
                {
                    return table;
                }
                parent = parent.Parent;
            }
            return null;
        }

        /// <summary>
        /// The action list is created over the row component, and its public methods are the
        /// commands the items name.
        /// </summary>
        private sealed class TableRowActionList : DesignerActionList
        {
            private readonly TableHtmlElementDesigner table;
            private readonly TableRowHtmlElement row;

            internal TableRowActionList(TableHtmlElementDesigner table, TableRowHtmlElement row)
                : base(row)
            {
                this.table = table;
                this.row = row;
            }

            public void InsertRowAbove()
            {
                TableHtmlElementDesignerHelper.InsertRowAbove(table, row);
            }

            public void InsertRowBelow()
            {
                TableHtmlElementDesignerHelper.InsertRowBelow(table, row);
            }

            public void InsertColumnToLeft()
            {
                TableHtmlElementDesignerHelper.InsertColumnToLeft(table, row);
            }

            public void InsertColumnToRight()
            {
                TableHtmlElementDesignerHelper.InsertColumnToRight(table, row);
            }

            /// <summary>
            /// Each item names a public method of this class exactly, because
            /// DesignerActionMethodItem invokes the method by that name. The method name also
            /// serves as the display text.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                // The array order is the order in which the items appear.
                foreach (string name in new[] { "InsertRowAbove", "InsertRowBelow", "InsertColumnToLeft", "InsertColumnToRight" })
                {
                    DesignerActionMethodItem item = new DesignerActionMethodItem(this, name, name);
                    // Each item is marked with the wrapper's SafeDesignerActionItemPropertyKey set
                    // to true.
                    item.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
                    items.Add(item);
                }
                return items;
            }
        }
    }

    /// <summary>
    /// Represents a designer for a &lt;td&gt; element: nested into and edited in place. Its action
    /// list inserts columns beside the cell.
    /// </summary>
    internal class TableDataCellHtmlElementDesigner : HtmlElementDesigner<TableCellHtmlElement>
    {
        internal TableDataCellHtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        protected override bool DefaultCanHaveChildren
        {
            get { return true; }
        }

        protected override bool DefaultAllowContentEdit
        {
            get { return true; }
        }

        protected internal override bool HasActionList
        {
            get { return TableRowHtmlElementDesigner.FindTableDesigner(this) != null || base.HasActionList; }
        }

        protected internal override IList<DesignerActionListWrapper> ActionLists
        {
            get
            {
                IList<DesignerActionListWrapper> lists = base.ActionLists;
                TableHtmlElementDesigner table = TableRowHtmlElementDesigner.FindTableDesigner(this);
                if (table != null)
                {
                    lists.Insert(0, new DesignerActionListWrapper(new TableCellActionList(table, (TableCellHtmlElement)this.HtmlElement)));
                }
                return lists;
            }
        }

        /// <summary>
        /// Only column inserts are offered for a cell, and both are carried out relative to that
        /// cell.
        /// </summary>
        private sealed class TableCellActionList : DesignerActionList
        {
            private readonly TableHtmlElementDesigner table;
            private readonly TableCellHtmlElement cell;

            internal TableCellActionList(TableHtmlElementDesigner table, TableCellHtmlElement cell)
                : base(cell)
            {
                this.table = table;
                this.cell = cell;
            }

            public void InsertColumnToLeft()
            {
                TableHtmlElementDesignerHelper.InsertColumnToLeft(table, cell);
            }

            public void InsertColumnToRight()
            {
                TableHtmlElementDesignerHelper.InsertColumnToRight(table, cell);
            }

            /// <summary>
            /// The same naming rule applies here: each string must be the name of a public method
            /// in this class.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                foreach (string name in new[] { "InsertColumnToLeft", "InsertColumnToRight" })
                {
                    DesignerActionMethodItem item = new DesignerActionMethodItem(this, name, name);
                    item.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
                    items.Add(item);
                }
                return items;
            }
        }
    }

    /// <summary>
    /// Represents a designer for a &lt;th&gt; element.
    /// </summary>
    internal class TableHeaderCellHtmlElementDesigner : HtmlElementDesigner<TableHeaderCellHtmlElement>
    {
        internal TableHeaderCellHtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        /// <summary>
        /// A header cell gets the same hints as a data cell, but it adds no table action list, so
        /// its action lists come only from extensions.
        /// </summary>
        protected override bool DefaultCanHaveChildren
        {
            get { return true; }
        }

        protected override bool DefaultAllowContentEdit
        {
            get { return true; }
        }
    }
}
