using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    public delegate void RadListViewItemEventHandler(object sender, RadListViewItemEventArgs e);

    public delegate void RadListViewCommandEventHandler(object sender, RadListViewCommandEventArgs e);

    /// <summary>An item of a list view: the container its template is instantiated in.</summary>
    public class RadListViewItem : Control, INamingContainer
    {
        public RadListViewItem(RadListView ownerListView)
        {
            OwnerListView = ownerListView;
        }

        public RadListView OwnerListView { get; private set; }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs commandArgs = args as CommandEventArgs;
            if (commandArgs != null)
            {
                RaiseBubbleEvent(this, new RadListViewCommandEventArgs(this, source, commandArgs));
                return true;
            }
            return false;
        }
    }

    /// <summary>An item bound to one record of the data source.</summary>
    public class RadListViewDataItem : RadListViewItem, IDataItemContainer
    {
        public RadListViewDataItem(RadListView ownerListView, int dataItemIndex)
            : base(ownerListView)
        {
            DataItemIndex = dataItemIndex;
        }

        public object DataItem { get; set; }

        public int DataItemIndex { get; private set; }

        public int DisplayIndex
        {
            get { return DataItemIndex; }
        }
    }

    public class RadListViewItemEventArgs : EventArgs
    {
        public RadListViewItemEventArgs(RadListViewItem item)
        {
            Item = item;
        }

        public RadListViewItem Item { get; private set; }
    }

    /// <summary>A command raised by a button inside an item.</summary>
    public class RadListViewCommandEventArgs : CommandEventArgs
    {
        public RadListViewCommandEventArgs(RadListViewItem item, object commandSource, CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            ListViewItem = item;
            CommandSource = commandSource;
        }

        public RadListViewItem ListViewItem { get; private set; }

        public object CommandSource { get; private set; }

        public bool Canceled { get; set; }
    }

    /// <summary>
    /// Lists the records of its data source, each rendered through ItemTemplate inside a plain
    /// div; the items are rebuilt on postback from the count kept in view state, so the commands
    /// of their buttons reach ItemCommand.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadListView : RadDataBoundControl, INamingContainer
    {
        private static readonly object ItemDataBoundEvent = new object();
        private static readonly object ItemCommandEvent = new object();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewDataItem))]
        public virtual ITemplate ItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual ITemplate EmptyDataTemplate { get; set; }

        [Browsable(false)]
        public IList<RadListViewItem> Items
        {
            get
            {
                EnsureChildControls();
                List<RadListViewItem> items = new List<RadListViewItem>();
                foreach (Control control in base.Controls)
                {
                    if (control is RadListViewDataItem)
                        items.Add((RadListViewItem)control);
                }
                return items;
            }
        }

        public event RadListViewItemEventHandler ItemDataBound
        {
            add { Events.AddHandler(ItemDataBoundEvent, value); }
            remove { Events.RemoveHandler(ItemDataBoundEvent, value); }
        }

        public event RadListViewCommandEventHandler ItemCommand
        {
            add { Events.AddHandler(ItemCommandEvent, value); }
            remove { Events.RemoveHandler(ItemCommandEvent, value); }
        }

        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            CssClass = FormatCssClass("RadListView RadListView" + GetSkinSuffix(), CssClass);
            base.AddAttributesToRender(writer);
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            object count = ViewState["_!ItemCount"];
            if (count != null)
            {
                CreateItems(new object[(int)count], false);
            }
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            Controls.Clear();
            ClearChildViewState();
            ViewState["_!ItemCount"] = CreateItems(data ?? new object[0], true);
            ChildControlsCreated = true;
        }

        private int CreateItems(IEnumerable data, bool dataBinding)
        {
            int index = 0;
            foreach (object dataItem in data)
            {
                RadListViewDataItem item = new RadListViewDataItem(this, index);
                if (ItemTemplate != null)
                {
                    ItemTemplate.InstantiateIn(item);
                }
                base.Controls.Add(item);
                if (dataBinding)
                {
                    item.DataItem = dataItem;
                    item.DataBind();
                    OnItemDataBound(new RadListViewItemEventArgs(item));
                    item.DataItem = null;
                }
                index++;
            }
            if (index == 0 && EmptyDataTemplate != null)
            {
                RadListViewItem empty = new RadListViewItem(this);
                EmptyDataTemplate.InstantiateIn(empty);
                base.Controls.Add(empty);
            }
            return index;
        }

        protected virtual void OnItemDataBound(RadListViewItemEventArgs e)
        {
            RadListViewItemEventHandler handler = (RadListViewItemEventHandler)Events[ItemDataBoundEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnItemCommand(RadListViewCommandEventArgs e)
        {
            RadListViewCommandEventHandler handler = (RadListViewCommandEventHandler)Events[ItemCommandEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            RadListViewCommandEventArgs commandArgs = args as RadListViewCommandEventArgs;
            if (commandArgs != null)
            {
                OnItemCommand(commandArgs);
                return true;
            }
            return false;
        }
    }
}
