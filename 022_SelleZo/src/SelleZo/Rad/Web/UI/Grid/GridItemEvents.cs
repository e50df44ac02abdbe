using System;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A grid row made (ItemCreated) or bound to its record (ItemDataBound).</summary>
    public class GridItemEventArgs : EventArgs
    {
        public GridItemEventArgs(GridItem item)
        {
            Item = item;
        }

        public GridItem Item { get; private set; }
    }

    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);

    /// <summary>The grid asks its page for its records: on the first load, after a postback command, or on Rebind.</summary>
    public class GridNeedDataSourceEventArgs : EventArgs
    {
        public GridNeedDataSourceEventArgs(GridRebindReason rebindReason)
        {
            RebindReason = rebindReason;
        }

        public GridRebindReason RebindReason { get; private set; }
    }

    public delegate void GridNeedDataSourceEventHandler(object sender, GridNeedDataSourceEventArgs e);

    public partial class RadGrid
    {
        private static readonly object EventNeedDataSource = new object();
        private static readonly object EventItemCreated = new object();
        private static readonly object EventItemDataBound = new object();

        /// <summary>Raised before the grid binds when it has no DataSourceID: the handler sets DataSource.</summary>
        public event GridNeedDataSourceEventHandler NeedDataSource
        {
            add { Events.AddHandler(EventNeedDataSource, value); }
            remove { Events.RemoveHandler(EventNeedDataSource, value); }
        }

        public event GridItemEventHandler ItemCreated
        {
            add { Events.AddHandler(EventItemCreated, value); }
            remove { Events.RemoveHandler(EventItemCreated, value); }
        }

        public event GridItemEventHandler ItemDataBound
        {
            add { Events.AddHandler(EventItemDataBound, value); }
            remove { Events.RemoveHandler(EventItemDataBound, value); }
        }

        internal bool IsBoundUsingDataSourceIDInternal
        {
            get { return IsBoundUsingDataSourceID; }
        }

        internal bool HasNeedDataSourceHandler
        {
            get { return Events[EventNeedDataSource] != null; }
        }

        protected internal virtual void OnNeedDataSource(GridNeedDataSourceEventArgs e)
        {
            GridNeedDataSourceEventHandler handler = (GridNeedDataSourceEventHandler)Events[EventNeedDataSource];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnItemCreated(GridItemEventArgs e)
        {
            GridItemEventHandler handler = (GridItemEventHandler)Events[EventItemCreated];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnItemDataBound(GridItemEventArgs e)
        {
            GridItemEventHandler handler = (GridItemEventHandler)Events[EventItemDataBound];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>A grid bound through NeedDataSource asks for its records before it binds.</summary>
        protected override void PerformSelect()
        {
            if (!IsBoundUsingDataSourceID && HasNeedDataSourceHandler)
            {
                OnNeedDataSource(new GridNeedDataSourceEventArgs(Page != null && Page.IsPostBack ? GridRebindReason.PostBackEvent : GridRebindReason.InitialLoad));
            }
            base.PerformSelect();
        }

        /// <summary>A grid bound through NeedDataSource binds when it requires binding, as one bound to a data source control does.</summary>
        protected override void EnsureDataBound()
        {
            if (RequiresDataBinding && !IsBoundUsingDataSourceID && HasNeedDataSourceHandler)
            {
                DataBind();
            }
            base.EnsureDataBound();
        }
    }
}

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A page command of the grid: the page it asks for. The handler sets the page; Canceled stops the grid's own paging.</summary>
    public class GridPageChangedEventArgs : GridCommandEventArgs
    {
        public GridPageChangedEventArgs(GridItem item, object commandSource, System.Web.UI.WebControls.CommandEventArgs originalArgs, int newPageIndex)
            : base(item, commandSource, originalArgs)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; private set; }
    }

    public delegate void GridPageChangedEventHandler(object sender, GridPageChangedEventArgs e);

    public partial class RadGrid
    {
        private static readonly object EventPageIndexChanged = new object();

        public event GridPageChangedEventHandler PageIndexChanged
        {
            add { Events.AddHandler(EventPageIndexChanged, value); }
            remove { Events.RemoveHandler(EventPageIndexChanged, value); }
        }

        protected virtual void OnPageIndexChanged(GridPageChangedEventArgs e)
        {
            GridPageChangedEventHandler handler = (GridPageChangedEventHandler)Events[EventPageIndexChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
