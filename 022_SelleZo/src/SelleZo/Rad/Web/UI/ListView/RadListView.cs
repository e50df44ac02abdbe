using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An item of a list view: a naming container its template is made in.</summary>
    public class RadListViewItem : Control, INamingContainer
    {
    }

    /// <summary>The item of one record: the record while it binds, and its index.</summary>
    public class RadListViewDataItem : RadListViewItem, IDataItemContainer
    {
        public RadListViewDataItem(int dataItemIndex)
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

    public delegate void RadListViewItemEventHandler(object sender, RadListViewItemEventArgs e);

    /// <summary>
    /// A list made of one ItemTemplate per record. The items are made again from view state on a
    /// postback (as many as were bound), so the controls in them keep their posted values.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadListView : CompositeDataBoundControl
    {
        private static readonly object EventItemDataBound = new object();
        private readonly List<RadListViewItem> items = new List<RadListViewItem>();

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewDataItem))]
        public virtual ITemplate ItemTemplate { get; set; }

        [Browsable(false)]
        public IList<RadListViewItem> Items
        {
            get
            {
                EnsureChildControls();
                return items;
            }
        }

        public event RadListViewItemEventHandler ItemDataBound
        {
            add { Events.AddHandler(EventItemDataBound, value); }
            remove { Events.RemoveHandler(EventItemDataBound, value); }
        }

        protected virtual void OnItemDataBound(RadListViewItemEventArgs e)
        {
            RadListViewItemEventHandler handler = (RadListViewItemEventHandler)Events[EventItemDataBound];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            items.Clear();
            int index = 0;
            if (dataSource != null)
            {
                foreach (object record in dataSource)
                {
                    RadListViewDataItem item = new RadListViewDataItem(index);
                    if (ItemTemplate != null)
                    {
                        ItemTemplate.InstantiateIn(item);
                    }
                    Controls.Add(item);
                    items.Add(item);
                    if (dataBinding)
                    {
                        item.DataItem = record;
                        item.DataBind();
                        OnItemDataBound(new RadListViewItemEventArgs(item));
                        item.DataItem = null;
                    }
                    index++;
                }
            }
            return index;
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }
    }
}
