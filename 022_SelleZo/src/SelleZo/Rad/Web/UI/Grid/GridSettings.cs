using System;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    public class GridPagerStyle
    {
        public GridPagerStyle()
        {
            PageButtonCount = 10;
        }

        public bool EnableSEOPaging { get; set; }
        public int PageButtonCount { get; set; }
        public bool AlwaysVisible { get; set; }
        public GridPagerMode Mode { get; set; }
    }

    /// <summary>Turns a flat self-referencing table into nested detail tables.</summary>
    public class GridSelfHierarchySettings
    {
        public GridSelfHierarchySettings()
        {
            MaximumDepth = 10;
        }

        public string KeyName { get; set; }
        public string ParentKeyName { get; set; }
        public int MaximumDepth { get; set; }

        /// <summary>True when both key fields are named.</summary>
        public bool IsSet()
        {
            return !string.IsNullOrEmpty(KeyName) && !string.IsNullOrEmpty(ParentKeyName);
        }
    }

    /// <summary>Settings of the status bar, kept in the grid's view state.</summary>
    public class GridStatusBarItemSettings
    {
        private readonly StateBag viewState;
        private readonly RadGrid owner;

        public GridStatusBarItemSettings(StateBag viewState, RadGrid owner)
        {
            this.viewState = viewState;
            this.owner = owner;
        }

        public string ReadyText
        {
            get { return (string)viewState["StatusBarReadyText"] ?? "Ready"; }
            set { viewState["StatusBarReadyText"] = value; }
        }
    }

    public enum GridBatchEditType { Cells, Row }

    public enum GridBatchEditOpenEvent { Click, DblClick, None }

    public class GridBatchEditingSettings
    {
        public bool SaveAllHierarchyLevels { get; set; }
        public bool HighlightDeletedRows { get; set; }
        public GridBatchEditType EditType { get; set; }
        public GridBatchEditOpenEvent OpenEditingEvent { get; set; }
    }

    public class GridEditFormSettings
    {
        public GridEditFormType EditFormType { get; set; }

        /// <summary>The edit form of a template edit form type: its controls, in the edit form item of the row edited.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridEditFormItem))]
        public ITemplate FormTemplate { get; set; }
    }

    /// <summary>How the grid behaves in the browser.</summary>
    public class GridClientSettings
    {
        public enum GridColumnsReorderMethod { Swap, Reorder }

        private readonly GridVirtualizationSettings virtualization = new GridVirtualizationSettings();
        private readonly GridSelectingSettings selecting = new GridSelectingSettings();
        private readonly GridScrollingSettings scrolling = new GridScrollingSettings();

        private readonly GridAnimationSettings animation = new GridAnimationSettings();
        private readonly GridClientMessages clientMessages = new GridClientMessages();
        private readonly GridClientDataBinding dataBinding = new GridClientDataBinding();
        private readonly GridKeyboardNavigationSettings keyboardNavigationSettings = new GridKeyboardNavigationSettings();
        private readonly GridResizingSettings resizing = new GridResizingSettings();

        public string ActiveRowIndex { get; set; }
        public bool AllowKeyboardNavigation { get; set; }
        /// <summary>Whether the user can reorder the columns by dragging their headers.</summary>
        public bool AllowColumnsReorder { get; set; }
        /// <summary>Whether a reorder stays in the browser (true) or posts back to the server (false).</summary>
        public bool ReorderColumnsOnClient { get; set; }

        public GridAnimationSettings Animation
        {
            get { return animation; }
        }

        public GridClientMessages ClientMessages
        {
            get { return clientMessages; }
        }

        public GridClientDataBinding DataBinding
        {
            get { return dataBinding; }
        }

        public GridKeyboardNavigationSettings KeyboardNavigationSettings
        {
            get { return keyboardNavigationSettings; }
        }

        public GridResizingSettings Resizing
        {
            get { return resizing; }
        }
        /// <summary>Whether a column header can be dragged onto the group panel to group by it (set by 080's grid smart tag).</summary>
        public bool AllowDragToGroup { get; set; }
        public GridColumnsReorderMethod ColumnsReorderMethod { get; set; }

        public GridVirtualizationSettings Virtualization
        {
            get { return virtualization; }
        }

        public GridSelectingSettings Selecting
        {
            get { return selecting; }
        }

        public GridScrollingSettings Scrolling
        {
            get { return scrolling; }
        }

        private readonly GridClientEvents clientEvents = new GridClientEvents();

        /// <summary>The client functions the grid's script calls on its events.</summary>
        public GridClientEvents ClientEvents
        {
            get { return clientEvents; }
        }

        /// <summary>True when the table view or one of its detail tables filters by column.</summary>
        public bool IsFilteringEnabled(GridTableView tableView)
        {
            if (tableView.AllowFilteringByColumn)
            {
                return true;
            }
            foreach (GridTableView detail in tableView.DetailTables)
            {
                if (IsFilteringEnabled(detail))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class GridSelectingSettings
    {
        public GridCellSelectionMode CellSelectionMode { get; set; }
        /// <summary>Whether clicking a row selects it.</summary>
        public bool AllowRowSelect { get; set; }
    }

    /// <summary>The grid's client-side animations.</summary>
    public class GridAnimationSettings
    {
    }

    /// <summary>The texts the grid's script shows (tooltips and drag hints).</summary>
    public class GridClientMessages
    {
    }

    /// <summary>Client-side data binding: the grid fetches its rows from a data service.</summary>
    public class GridClientDataBinding
    {
        private readonly GridClientDataService dataService = new GridClientDataService();

        public GridClientDataService DataService
        {
            get { return dataService; }
        }
    }

    /// <summary>The data service a client-bound grid fetches its rows from.</summary>
    public class GridClientDataService
    {
    }

    public class GridKeyboardNavigationSettings
    {
    }

    /// <summary>Resizing of the grid's columns and rows in the browser.</summary>
    public class GridResizingSettings
    {
    }

    public class GridScrollingSettings
    {
        public bool AllowScroll { get; set; }
        /// <summary>Whether the headers stay in place while the data area scrolls.</summary>
        public bool UseStaticHeaders { get; set; }
        public string ScrollTop { get; set; }
        public string ScrollLeft { get; set; }
        /// <summary>Height of the scrolled data area.</summary>
        public System.Web.UI.WebControls.Unit ScrollHeight { get; set; }
    }

    /// <summary>Names of the client functions called on the grid's client events.</summary>
    public class GridClientEvents
    {
        /// <summary>Called once the grid's client object is created.</summary>
        public string OnGridCreated { get; set; }
    }

    /// <summary>Client-side virtual scrolling: rows are fetched as the user scrolls.</summary>
    public class GridVirtualizationSettings
    {
        public GridVirtualizationSettings()
        {
            InitiallyCachedItemsCount = 100;
        }

        public bool EnableVirtualization { get; set; }
        public int InitiallyCachedItemsCount { get; set; }
        public string LoadingPanelID { get; set; }
        public int CurrentPageIndex { get; set; }
        public decimal ItemAtTop { get; set; }
        public int StartIndex { get; set; }

        /// <summary>Virtualization cannot page a table that has detail tables or groups.</summary>
        internal void ValidateTableViewLimitations(GridTableView tableView)
        {
            if (tableView.HasDetailTables || tableView.GroupByExpressions.Count > 0)
            {
                throw new GridException("Virtualization is not supported with hierarchy or grouping.");
            }
        }

        internal void ValidateProperties()
        {
            if (InitiallyCachedItemsCount < 0)
            {
                throw new GridException("InitiallyCachedItemsCount must not be negative.");
            }
        }
    }
}
