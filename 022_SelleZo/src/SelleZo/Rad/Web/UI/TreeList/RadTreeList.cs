/*
 * Builds a table control from records that event handlers supply. DataBind walks the data source,
 * and AddItems recurses into expanded records through ChildItemsDataBind. The column objects fill
 * each row cell by cell, then the row is data bound and reported through ItemDataBound. Expand and
 * collapse links post back to RaisePostBackEvent, which edits the view-state list of expanded keys
 * and rebinds. OnPreRender rebinds when an earlier request bound but this one has not. The
 * hierarchy index, item, column and event argument types carry each row's position, its record and
 * the child data source between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A table of hierarchical records: the records NeedDataSource gives are the top level; an item
    /// the user expands asks ChildItemsDataBind for its children, given the item's DataKeyNames
    /// values. Each row holds one indent cell a level, the expand button's cell and a cell a
    /// column. The expanded items (by their data key values) are kept across postbacks; a tree list
    /// bound once binds again on a later request, asking NeedDataSource for its records.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public partial class RadTreeList : INamingContainer, IPostBackEventHandler
    {
        /// <summary>
        /// Keys for the three events in the control's Events list. Each handler list is stored
        /// under its key object, so these must stay the same instances for the life of the type.
        /// </summary>
        private static readonly object NeedDataSourceEvent = new object();
        private static readonly object ItemDataBoundEvent = new object();
        private static readonly object ChildItemsDataBindEvent = new object();

        /// <summary>
        /// The columns are held in this field, not in view state.
        /// </summary>
        private readonly TreeListColumnsCollection columns = new TreeListColumnsCollection();
        /// <summary>
        /// Rows in the order AddItems added them, emptied at each DataBind. Items exposes this same
        /// list.
        /// </summary>
        private readonly List<TreeListDataItem> items = new List<TreeListDataItem>();
        /// <summary>
        /// The table that DataBind creates and AddItems appends rows to. AddItems relies on
        /// DataBind having set it first.
        /// </summary>
        private Table table;
        /// <summary>
        /// True once DataBind has run in the current request. As a plain field it starts false on
        /// every request, unlike Bound, which lives in view state.
        /// </summary>
        private bool boundThisRequest;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TreeListColumnsCollection Columns
        {
            get { return columns; }
        }

        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DataKeyNames
        {
            // An unset value reads as an empty array, which GetKey treats as no key, so no item
            // can then be expanded.
            get { return (string[])ViewState["DataKeyNames"] ?? new string[0]; }
            set { ViewState["DataKeyNames"] = value; }
        }

        [Browsable(false)]
        public override object DataSource { get; set; }

        [Browsable(false)]
        public IList<TreeListDataItem> Items
        {
            get { return items; }
        }

        private List<string> ExpandedKeys
        {
            get
            {
                // The list is stored in view state the first time it is read, so later Add and
                // Remove calls change the stored instance. Its entries are the strings GetKey
                // builds.
                List<string> keys = (List<string>)ViewState["_!Expanded"];
                if (keys == null)
                {
                    keys = new List<string>();
                    ViewState["_!Expanded"] = keys;
                }
                return keys;
            }
        }

        private bool Bound
        {
            // Only true is stored; false is kept as null, which is what the getter tests for.
            get { return ViewState["_!Bound"] != null; }
            set { ViewState["_!Bound"] = value ? (object)true : null; }
        }

        public event EventHandler<TreeListNeedDataSourceEventArgs> NeedDataSource
        {
            add { Events.AddHandler(NeedDataSourceEvent, value); }
            remove { Events.RemoveHandler(NeedDataSourceEvent, value); }
        }

        public event EventHandler<TreeListItemDataBoundEventArgs> ItemDataBound
        {
            add { Events.AddHandler(ItemDataBoundEvent, value); }
            remove { Events.RemoveHandler(ItemDataBoundEvent, value); }
        }

        public event EventHandler<TreeListChildItemsDataBindEventArgs> ChildItemsDataBind
        {
            add { Events.AddHandler(ChildItemsDataBindEvent, value); }
            remove { Events.RemoveHandler(ChildItemsDataBindEvent, value); }
        }

        /// <summary>Asks NeedDataSource for the records and builds the items again.</summary>
        public void Rebind()
        {
            // Handlers are expected to set DataSource. With no handler attached, DataBind uses
            // whatever DataSource already holds.
            EventHandler<TreeListNeedDataSourceEventArgs> handler = (EventHandler<TreeListNeedDataSourceEventArgs>)Events[NeedDataSourceEvent];
            if (handler != null)
            {
                handler(this, new TreeListNeedDataSourceEventArgs());
            }
            DataBind();
        }

        public override void DataBind()
        {
            // Raises DataBinding, then discards the previous table and rows so that a rebind
            // starts from nothing.
            OnDataBinding(EventArgs.Empty);
            Controls.Clear();
            items.Clear();
            table = new Table();
            table.CssClass = "rtlTable";
            Controls.Add(table);

            TableRow header = new TableRow();
            header.TableSection = TableRowSection.TableHeader;
            table.Rows.Add(header);
            // With no data source, the header's first cell spans one column.
            int levels = 1;

            if (DataSource != null)
            {
                // Top-level records start at level 0 with an empty parent index.
                levels = AddItems(AsEnumerable(DataSource), 0, string.Empty);
            }
            // The leading header cell is added only now because its span, the number of indent and
            // expand columns, is known only after the rows are built. For example, top records
            // plus one expanded level give levels 2. The header row was added to the table first,
            // so it still precedes the data rows.
            header.Cells.Add(new TableHeaderCell { ColumnSpan = levels, CssClass = "rtlHeader" });
            foreach (TreeListColumn column in columns)
            {
                // Null header text becomes an empty cell; the text is HTML-encoded.
                header.Cells.Add(new TableHeaderCell { Text = System.Web.HttpUtility.HtmlEncode(column.HeaderText ?? string.Empty), CssClass = "rtlHeader" });
            }
            // Bound persists, so a later request rebinds in OnPreRender; boundThisRequest prevents
            // that rebind when binding already happened in this request.
            Bound = true;
            boundThisRequest = true;
        }

        /// <summary>Adds the records at one level, and the children of those expanded; returns the levels used.</summary>
        private int AddItems(IEnumerable records, int level, string parentIndex)
        {
            // levels starts as the count for this depth (level 0 gives 1) and grows only through
            // expanded children.
            int levels = level + 1;
            int index = 0;
            foreach (object record in records)
            {
                // DataItemIndex is a running count across all levels in display order: a top
                // record gets 0, its expanded child 1, and the next top record 2.
                TreeListDataItem item = new TreeListDataItem(this, record, items.Count, new TreeListHierarchyIndex(level, index, parentIndex));
                // One indent cell per level, so a row at level 2 gets two indent cells before its
                // expand cell.
                for (int i = 0; i < level; i++)
                {
                    item.Cells.Add(new TableCell { CssClass = "rtlL" });
                }
                string key = GetKey(record);
                // A record with no key is never shown expanded.
                bool expanded = key != null && ExpandedKeys.Contains(key);
                TableCell expandCell = new TableCell { CssClass = "rtlL" };
                HyperLink expandButton = new HyperLink();
                expandButton.Text = expanded ? "-" : "+";
                expandButton.CssClass = expanded ? "rtlCollapse" : "rtlExpand";
                expandCell.Controls.Add(expandButton);
                item.Cells.Add(expandCell);
                foreach (TreeListColumn column in columns)
                {
                    TableCell cell = new TableCell();
                    column.InitializeCell(cell, item);
                    item.Cells.Add(cell);
                }
                table.Rows.Add(item);
                items.Add(item);
                // Without a page or a key, the button gets no link and cannot post back. The
                // argument is the action prefix plus the key, which RaisePostBackEvent splits
                // apart again.
                if (Page != null && key != null)
                {
                    expandButton.NavigateUrl = Page.ClientScript.GetPostBackClientHyperlink(this, (expanded ? "Collapse:" : "Expand:") + key);
                }
                // The row is bound only after it is in the table and every column has filled its
                // cell, so template expressions see the row in the control tree. ItemDataBound
                // then sees the already bound row.
                item.DataBind();
                OnItemDataBound(new TreeListItemDataBoundEventArgs(item));

                if (expanded)
                {
                    // Children are requested only for an expanded record, passing its key values
                    // by DataKeyNames name. A handler answers by setting ChildItemsDataSource.
                    TreeListChildItemsDataBindEventArgs args = new TreeListChildItemsDataBindEventArgs(GetKeyValues(record));
                    EventHandler<TreeListChildItemsDataBindEventArgs> handler = (EventHandler<TreeListChildItemsDataBindEventArgs>)Events[ChildItemsDataBindEvent];
                    if (handler != null)
                    {
                        handler(this, args);
                    }
                    // No child source means no child rows, though the button still shows as
                    // expanded.
                    if (args.ChildItemsDataSource != null)
                    {
                        // Children go directly below their parent row, one level deeper, with the
                        // parent's hierarchy string as their parent index. The deepest branch sets
                        // the levels returned.
                        levels = Math.Max(levels, AddItems(AsEnumerable(args.ChildItemsDataSource), level + 1, item.HierarchyIndex.ToString()));
                    }
                }
                index++;
            }
            return levels;
        }

        private static IEnumerable AsEnumerable(object dataSource)
        {
            // An IListSource gives its list, any other enumerable is used as it is, and a single
            // object becomes a one-record sequence.
            IListSource listSource = dataSource as IListSource;
            if (listSource != null)
                return listSource.GetList();
            return dataSource as IEnumerable ?? new object[] { dataSource };
        }

        private Dictionary<string, object> GetKeyValues(object record)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (string name in DataKeyNames)
            {
                // Values are read by property name through DataBinder. A name listed twice ends up
                // as a single entry.
                values[name] = DataBinder.GetPropertyValue(record, name);
            }
            return values;
        }

        private string GetKey(object record)
        {
            // Null means the record has no key.
            if (DataKeyNames.Length == 0 || record == null)
                return null;
            List<string> parts = new List<string>();
            foreach (object value in GetKeyValues(record).Values)
            {
                parts.Add(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            return string.Join("\u001f", parts.ToArray());
        }

        protected virtual void OnItemDataBound(TreeListItemDataBoundEventArgs e)
        {
            EventHandler<TreeListItemDataBoundEventArgs> handler = (EventHandler<TreeListItemDataBoundEventArgs>)Events[ItemDataBoundEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>An expand or collapse button: the item's key joins or leaves the expanded ones.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            // A null argument changes nothing and does not rebind.
            if (eventArgument == null)
                return;
            if (eventArgument.StartsWith("Expand:", StringComparison.Ordinal))
            {
                string key = eventArgument.Substring("Expand:".Length);
                // A key already present is not added again, so the list holds each key once.
                if (!ExpandedKeys.Contains(key))
                    ExpandedKeys.Add(key);
            }
            else if (eventArgument.StartsWith("Collapse:", StringComparison.Ordinal))
            {
                // Only this key is removed; the keys of its expanded descendants stay, so
                // expanding it again shows them expanded as before.
                ExpandedKeys.Remove(eventArgument.Substring("Collapse:".Length));
            }
            // Any other argument still rebinds. Rebind marks this request as bound, so OnPreRender
            // does not bind again.
            Rebind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Rows are built only by DataBind, so a request that has not bound asks NeedDataSource
            // again. A hidden control is skipped.
            if (Visible && Bound && !boundThisRequest)
            {
                Rebind();
            }
            base.OnPreRender(e);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }
    }

    /// <summary>The position of an item: its nesting level, its index among its siblings, its parent's index.</summary>
    public class TreeListHierarchyIndex
    {
        public TreeListHierarchyIndex(int nestedLevel, int levelIndex, string parentIndex)
        {
            NestedLevel = nestedLevel;
            LevelIndex = levelIndex;
            ParentIndex = parentIndex;
        }

        public int NestedLevel { get; private set; }

        public int LevelIndex { get; private set; }

        public string ParentIndex { get; private set; }

        public override string ToString()
        {
            // A top item reads as its sibling index alone; a child joins its parent's string with
            // a colon. For example, the first child of top item 2 is "2:0", and that child's third
            // child is "2:0:2".
            return (string.IsNullOrEmpty(ParentIndex) ? string.Empty : ParentIndex + ":") + LevelIndex;
        }
    }

    /// <summary>A row of a tree list: the naming container its columns' templates are instantiated in.</summary>
    public class TreeListItem : TableRow, INamingContainer
    {
        public TreeListItem(RadTreeList ownerTreeList)
        {
            OwnerTreeList = ownerTreeList;
        }

        public RadTreeList OwnerTreeList { get; private set; }
    }

    /// <summary>A row bound to one record.</summary>
    public class TreeListDataItem : TreeListItem, IDataItemContainer
    {
        public TreeListDataItem(RadTreeList ownerTreeList, object dataItem, int dataItemIndex, TreeListHierarchyIndex hierarchyIndex)
            : base(ownerTreeList)
        {
            DataItem = dataItem;
            DataItemIndex = dataItemIndex;
            HierarchyIndex = hierarchyIndex;
        }

        public object DataItem { get; private set; }

        public int DataItemIndex { get; private set; }

        /// <summary>
        /// Equal to DataItemIndex because every record gets exactly one row.
        /// </summary>
        public int DisplayIndex
        {
            get { return DataItemIndex; }
        }

        public TreeListHierarchyIndex HierarchyIndex { get; private set; }
    }

    /// <summary>A column of a tree list: it fills its cell of each row.</summary>
    public abstract class TreeListColumn
    {
        public string HeaderText { get; set; }

        public string UniqueName { get; set; }

        public abstract void InitializeCell(TableCell cell, TreeListDataItem item);
    }

    /// <summary>A column whose cells hold its ItemTemplate, bound to the row's record.</summary>
    public class TreeListTemplateColumn : TreeListColumn
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TreeListDataItem))]
        public ITemplate ItemTemplate { get; set; }

        public override void InitializeCell(TableCell cell, TreeListDataItem item)
        {
            // The template is instantiated when AddItems builds the cell, before it binds the row,
            // so binding expressions in it are evaluated with this row as container. With no
            // template the cell stays empty.
            if (ItemTemplate != null)
            {
                ItemTemplate.InstantiateIn(cell);
            }
        }
    }

    /// <summary>A column that shows one field of the record as encoded text.</summary>
    public class TreeListBoundColumn : TreeListColumn
    {
        public string DataField { get; set; }

        public override void InitializeCell(TableCell cell, TreeListDataItem item)
        {
            // An empty DataField or a null record leaves the cell empty. The value is formatted
            // with the current culture, unlike keys, and is then HTML-encoded.
            if (!string.IsNullOrEmpty(DataField) && item.DataItem != null)
            {
                cell.Text = System.Web.HttpUtility.HtmlEncode(Convert.ToString(DataBinder.GetPropertyValue(item.DataItem, DataField), System.Globalization.CultureInfo.CurrentCulture));
            }
        }
    }

    public class TreeListColumnsCollection : Collection<TreeListColumn>
    {
    }

    public class TreeListNeedDataSourceEventArgs : EventArgs
    {
    }

    public class TreeListItemDataBoundEventArgs : EventArgs
    {
        public TreeListItemDataBoundEventArgs(TreeListItem item)
        {
            Item = item;
        }

        public TreeListItem Item { get; private set; }
    }

    /// <summary>Asks for the children of an expanded item, given its data key values.</summary>
    public class TreeListChildItemsDataBindEventArgs : EventArgs
    {
        public TreeListChildItemsDataBindEventArgs(IDictionary<string, object> parentDataKeyValues)
        {
            ParentDataKeyValues = parentDataKeyValues;
        }

        public IDictionary<string, object> ParentDataKeyValues { get; private set; }

        /// <summary>
        /// Null unless a ChildItemsDataBind handler sets it; AddItems adds children only when it is
        /// not null.
        /// </summary>
        public object ChildItemsDataSource { get; set; }
    }
}
