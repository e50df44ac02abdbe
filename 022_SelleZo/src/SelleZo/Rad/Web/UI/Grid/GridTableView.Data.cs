using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    public enum GridTableTextDirection { LTR, RTL }

    public enum GridCommandItemDisplay { None, Top, Bottom, TopAndBottom }

    /// <summary>
    /// The table view's data: its source resolved into records (sorted by the view's sort
    /// expressions), and the items made from them. Derived views choose the collections, items
    /// and exporter they use.
    /// </summary>
    public partial class GridTableView
    {
        internal GridEnumerableBase _resolvedDataSource;
        internal bool _shouldUseLinqGrouping;
        private string[] additionalDataFieldNames = new string[0];

        public GridTableView(RadGrid ownerGrid, bool isTrackingViewState)
            : this(ownerGrid)
        {
            if (isTrackingViewState)
            {
                TrackViewState();
            }
        }

        /// <summary>Direction of the text in the cells; from the view state, left to right unless set.</summary>
        public virtual GridTableTextDirection Dir
        {
            get
            {
                object value = ViewState["gtv_dir"];
                return value == null ? GridTableTextDirection.LTR : (GridTableTextDirection)value;
            }
            set { ViewState["gtv_dir"] = value; }
        }

        /// <summary>Where the command row is shown; none unless set.</summary>
        public virtual GridCommandItemDisplay CommandItemDisplay
        {
            get
            {
                object value = ViewState["_gcid"];
                return value == null ? GridCommandItemDisplay.None : (GridCommandItemDisplay)value;
            }
            set { ViewState["_gcid"] = value; }
        }

        /// <summary>The table of a DataSet or the list of a list source to bind.</summary>
        public string DataMember { get; set; }

        /// <summary>Fields read from the records besides those of the columns.</summary>
        public string[] AdditionalDataFieldNames
        {
            get { return additionalDataFieldNames; }
            set { additionalDataFieldNames = value ?? new string[0]; }
        }

        [DefaultValue(true)]
        public bool RetrieveAllDataFields
        {
            get { return ViewState["RetrieveAllDataFields"] == null || (bool)ViewState["RetrieveAllDataFields"]; }
            set { ViewState["RetrieveAllDataFields"] = value; }
        }

        public bool EnableSplitHeaderText { get; set; }

        /// <summary>Whether grouping is done by LINQ over the records when the grid allows LINQ expressions.</summary>
        [DefaultValue(true)]
        public bool EnableLinqGrouping
        {
            get { return ViewState["EnableLinqGrouping"] == null || (bool)ViewState["EnableLinqGrouping"]; }
            set { ViewState["EnableLinqGrouping"] = value; }
        }

        /// <summary>The helper of LINQ grouping; none while the view does not group.</summary>
        internal GridLinqGroupingHelper LinqGroupingHelper { get; set; }

        /// <summary>The records of the last binding, which the view rebuilds its items from without a data source.</summary>
        protected internal object ControlState { get; set; }

        /// <summary>The data the view binds: the source it was handed, or its own DataSource.</summary>
        protected object CurrentDataSource
        {
            get { return _currentDataSource ?? DataSource; }
        }

        protected bool UseDataSource
        {
            get { return CurrentDataSource != null; }
        }

        /// <summary>The records to bind, resolved once per binding and sorted by PrepareDataSource.</summary>
        internal virtual GridEnumerableBase ResolvedDataSource
        {
            get
            {
                if (_resolvedDataSource == null)
                {
                    _resolvedDataSource = UseDataSource
                        ? GridDataSourceHelper.GetResolvedDataSource(this, CurrentDataSource, DataMember,
                            OwnerGrid != null && OwnerGrid.GroupingSettings.CaseSensitive, AutoGenerateColumns, Columns,
                            AdditionalDataFieldNames, RetrieveAllDataFields, EnableSplitHeaderText)
                        : new GridEnumerableFromViewState(ControlState);
                    PrepareDataSource();
                }
                return _resolvedDataSource;
            }
        }

        /// <summary>Orders the resolved records by the view's sort expressions.</summary>
        protected void PrepareDataSource()
        {
            _resolvedDataSource.Records = ApplySort(_resolvedDataSource.Records);
        }

        protected virtual GridColumnCollection CreateColumnCollection(ArrayList columns)
        {
            return new GridColumnCollection(this, columns);
        }

        protected virtual GridTableViewCollection CreateTableViewCollection()
        {
            return new GridTableViewCollection(this);
        }

        protected virtual GridTableView CreateTableView(RadGrid owner, bool isTrackingViewState)
        {
            return new GridTableView(owner, isTrackingViewState);
        }

        protected virtual GridEditFormInsertItem CreateGridEditFormInsertItem(GridTableView ownerTableView)
        {
            return new GridEditFormInsertItem(ownerTableView);
        }

        /// <summary>Makes the items of the records the enumerator gives.</summary>
        protected internal virtual void CreateItems(IEnumerator enumerator, GridColumn[] columns, ControlCollection controls)
        {
            GridItemBuilder builder = new GridItemBuilder(this, enumerator, columns, controls);
            builder.CreateItems(new GridGroupingContext());
        }
    }

    /// <summary>Where an item builder stands in the groups of the records.</summary>
    public class GridGroupingContext
    {
        public int groupLevel;
        public string parentGroupIndex = string.Empty;
        public bool parentGroupExpanded = true;
    }

    /// <summary>Makes one data item per record, alternating the row style.</summary>
    public class GridItemBuilder
    {
        private readonly GridTableView owner;
        private readonly IEnumerator enumerator;
        private readonly GridColumn[] columns;
        private readonly ControlCollection controls;

        public GridItemBuilder(GridTableView owner, IEnumerator enumerator, GridColumn[] columns, ControlCollection controls)
        {
            this.owner = owner;
            this.enumerator = enumerator;
            this.columns = columns;
            this.controls = controls;
        }

        public void CreateItems(GridGroupingContext context)
        {
            int index = 0;
            while (enumerator.MoveNext())
            {
                GridDataItem item = new GridDataItem(owner, index, index % 2 == 0 ? GridItemType.Item : GridItemType.AlternatingItem);
                item.DataItem = enumerator.Current;
                item.EditFormItem = item;
                item.CssClass = index % 2 == 0 ? "rgRow" : "rgAltRow";
                item.TableSection = System.Web.UI.WebControls.TableRowSection.TableBody;
                item.Display = context.parentGroupExpanded;
                owner.AddDataItem(item, columns, controls);
                index++;
            }
        }
    }

    /// <summary>
    /// Group headers of LINQ grouping: on a page after the first, the group header that opens the
    /// page is marked as continuing the group the page before ended with.
    /// </summary>
    public class GridLinqGroupingHelper
    {
        private readonly GridTableView tableView;

        public GridLinqGroupingHelper(GridTableView tableView)
        {
            this.tableView = tableView;
        }

        public void SetGroupHeaderItemsContinueText()
        {
            if (tableView.CurrentPageIndex == 0)
            {
                return;
            }
            GridItem first = tableView.GetItems(GridItemType.GroupHeader).FirstOrDefault();
            if (first != null && first.Cells.Count > 0)
            {
                AppendContinuedText(first.Cells[first.Cells.Count - 1]);
            }
        }

        private void AppendContinuedText(System.Web.UI.WebControls.TableCell cell)
        {
            string continued = tableView.OwnerGrid != null ? tableView.OwnerGrid.Localization.GroupContinuedText : "(Continued)";
            cell.Text = cell.Text + " " + System.Web.HttpUtility.HtmlEncode(continued);
        }
    }

    /// <summary>The row of a view's new record.</summary>
    /// <summary>The row of a grid's edit form: the editors of an item being edited.</summary>
    public class GridEditFormItem : GridEditableItem
    {
        public GridEditFormItem(GridTableView ownerTableView, int itemIndex, GridItemType itemType)
            : base(ownerTableView, itemIndex, itemType)
        {
        }

        public override bool IsInEditMode
        {
            get { return true; }
        }
    }

    public class GridEditFormInsertItem : GridEditFormItem, IGridInsertItem
    {
        public override bool IsInEditMode
        {
            get { return true; }
        }

        public GridEditFormInsertItem(GridTableView ownerTableView)
            : base(ownerTableView, -1, GridItemType.EditFormItem)
        {
        }
    }

    /// <summary>The header cell of a column.</summary>
    public class GridTableHeaderCell : System.Web.UI.WebControls.TableHeaderCell
    {
    }

    /// <summary>The records a table view binds.</summary>
    public abstract class GridEnumerableBase : IEnumerable
    {
        internal List<object> Records { get; set; }

        public IEnumerator GetEnumerator()
        {
            return Records.GetEnumerator();
        }
    }

    /// <summary>The records of a data source: a list, a list source (a DataSet's table by DataMember) or any enumerable.</summary>
    public class GridEnumerableFromDataSource : GridEnumerableBase
    {
        public GridEnumerableFromDataSource(object dataSource, string dataMember)
        {
            IEnumerable data = dataSource as IEnumerable;
            IListSource listSource = dataSource as IListSource;
            if (listSource != null)
            {
                IList list = listSource.GetList();
                ITypedList typed = list as ITypedList;
                if (listSource.ContainsListCollection && typed != null)
                {
                    PropertyDescriptorCollection members = typed.GetItemProperties(new PropertyDescriptor[0]);
                    PropertyDescriptor member = string.IsNullOrEmpty(dataMember) ? (members.Count > 0 ? members[0] : null) : members.Find(dataMember, true);
                    data = member == null ? null : member.GetValue(list[0]) as IEnumerable;
                }
                else
                {
                    data = list;
                }
            }
            Records = data == null ? new List<object>() : data.Cast<object>().ToList();
        }
    }

    /// <summary>The records a view kept from its last binding.</summary>
    public class GridEnumerableFromViewState : GridEnumerableBase
    {
        public GridEnumerableFromViewState(object controlState)
        {
            IEnumerable records = controlState as IEnumerable;
            Records = records == null ? new List<object>() : records.Cast<object>().ToList();
        }
    }

    public static class GridDataSourceHelper
    {
        /// <summary>
        /// The records of the data source. The other settings describe the columns the view
        /// generates and reads; the records themselves are taken as they are.
        /// </summary>
        public static GridEnumerableBase GetResolvedDataSource(GridTableView owner, object dataSource, string dataMember, bool caseSensitive,
            bool autoGenerateColumns, GridColumnCollection columns, string[] additionalFields, bool retrieveAllFields, bool enableSplitHeaderText)
        {
            return new GridEnumerableFromDataSource(dataSource, dataMember);
        }
    }
}
