using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A strip of tabs; each tab shows a page view of the multi page the strip names.</summary>
    public class RadTabStrip : RadWebControl
    {
        private static readonly object EventTabClick = new object();
        private readonly List<RadTab> tabs = new List<RadTab>();

        public IList<RadTab> Tabs
        {
            get { return new TabList(this); }
        }

        /// <summary>The index of the selected tab.</summary>
        public int SelectedIndex
        {
            get { return (int)(ViewState["SelectedIndex"] ?? 0); }
            set { ViewState["SelectedIndex"] = value; }
        }

        /// <summary>The id of the multi page whose page views the tabs show.</summary>
        public string MultiPageID
        {
            get { return (string)ViewState["MultiPageID"]; }
            set { ViewState["MultiPageID"] = value; }
        }

        public event RadTabStripEventHandler TabClick
        {
            add { Events.AddHandler(EventTabClick, value); }
            remove { Events.RemoveHandler(EventTabClick, value); }
        }

        /// <summary>Selects the tab and tells the handlers of TabClick.</summary>
        protected internal virtual void OnTabClick(RadTabStripEventArgs e)
        {
            SelectedIndex = e.Tab.TabIndex;
            RadTabStripEventHandler handler = (RadTabStripEventHandler)Events[EventTabClick];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal RadMultiPage MultiPage
        {
            get { return string.IsNullOrEmpty(MultiPageID) ? null : NamingContainer.FindControl(MultiPageID) as RadMultiPage; }
        }

        private sealed class TabList : System.Collections.ObjectModel.Collection<RadTab>
        {
            private readonly RadTabStrip strip;

            internal TabList(RadTabStrip strip)
                : base(strip.tabs)
            {
                this.strip = strip;
            }

            protected override void InsertItem(int index, RadTab item)
            {
                item.TabStrip = strip;
                base.InsertItem(index, item);
            }
        }
    }

    /// <summary>A tab of a tab strip.</summary>
    public class RadTab
    {
        public string Text { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>The id of the page view the tab shows; without one, the page view at the tab's index.</summary>
        public string PageViewID { get; set; }

        public RadTabStrip TabStrip { get; internal set; }

        /// <summary>The tab's index in its strip.</summary>
        public int TabIndex
        {
            get { return TabStrip == null ? -1 : TabStrip.Tabs.IndexOf(this); }
        }

        /// <summary>The page view the tab shows.</summary>
        public RadPageView PageView
        {
            get
            {
                RadMultiPage multiPage = TabStrip == null ? null : TabStrip.MultiPage;
                if (multiPage == null)
                {
                    return null;
                }
                return string.IsNullOrEmpty(PageViewID)
                    ? multiPage.PageViews.ElementAtOrDefault(TabIndex)
                    : multiPage.PageViews.FirstOrDefault(p => p.ID == PageViewID);
            }
        }
    }

    public delegate void RadTabStripEventHandler(object sender, RadTabStripEventArgs e);

    /// <summary>A tab of the strip was clicked.</summary>
    public class RadTabStripEventArgs : EventArgs
    {
        public RadTabStripEventArgs(RadTab tab)
        {
            Tab = tab;
        }

        public RadTab Tab { get; private set; }
    }

    /// <summary>The page views a tab strip switches between; one shows at a time.</summary>
    public class RadMultiPage : RadWebControl
    {
        public IList<RadPageView> PageViews
        {
            get { return Controls.OfType<RadPageView>().ToList(); }
        }
    }

    /// <summary>A page of a multi page: the controls a tab shows.</summary>
    public class RadPageView : Control
    {
    }
}
