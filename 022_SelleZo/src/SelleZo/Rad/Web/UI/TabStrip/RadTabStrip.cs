/*
 * Renders a strip of top-level tabs as links that post back their index; on that postback it
 * selects the clicked tab and raises TabClick. The selected index lives in ViewState, and during
 * prerender it is passed on to the multi page named by MultiPageID, so a postback first changes
 * the selection and then the shown page view. Tabs form a tree reached through each tab's Tabs,
 * which GetAllTabs flattens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A strip of tabs, optionally switching the page views of a multi page.</summary>
    [EmbeddedSkin("TabStrip")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadTabStrip : RadWebControl, IPostBackEventHandler
    {
        /// <summary>
        /// A static key object lets every strip keep its TabClick handlers in the inherited Events
        /// list, without a delegate field per instance.
        /// </summary>
        private static readonly object EventTabClick = new object();
        private RadTabCollection tabs;

        public event RadTabStripEventHandler TabClick
        {
            add { Events.AddHandler(EventTabClick, value); }
            remove { Events.RemoveHandler(EventTabClick, value); }
        }

        /// <summary>Tells the handlers of TabClick.</summary>
        protected internal virtual void OnTabClick(RadTabStripEventArgs e)
        {
            RadTabStripEventHandler handler = (RadTabStripEventHandler)Events[EventTabClick];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>A tab's click posts back its index: the tab is selected and TabClick is told.</summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // The argument is the index RenderContents wrote with the invariant culture, so it is
            // parsed the same way; the selection changes before TabClick runs, so handlers see the
            // new SelectedIndex.
            RadTab tab = Tabs[int.Parse(eventArgument, System.Globalization.CultureInfo.InvariantCulture)];
            SelectedIndex = tab.TabIndex;
            OnTabClick(new RadTabStripEventArgs(tab));
        }

        /// <summary>The multi page shows the page view of the selected tab.</summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RadMultiPage multiPage = MultiPage;
            // The range check skips the update when SelectedIndex is negative or past the last
            // tab; e.g. SelectedIndex 2 whose tab has a page view with Index 0 makes the multi
            // page show view 0, and without a page view it shows view 2.
            if (multiPage != null && SelectedIndex >= 0 && SelectedIndex < Tabs.Count)
            {
                RadPageView pageView = Tabs[SelectedIndex].PageView;
                multiPage.SelectedIndex = pageView == null ? SelectedIndex : pageView.Index;
            }
        }

        /// <summary>One link a tab, which posts the tab's index; a disabled tab has no link.</summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Tabs.Count; i++)
            {
                RadTab tab = Tabs[i];
                // Attributes are added before RenderBeginTag because the writer puts pending
                // attributes on the next tag; the tab at index 1, selected and enabled, gets the
                // class "rtsLink rtsSelected".
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rtsLink" + (i == SelectedIndex ? " rtsSelected" : "") + (tab.Enabled ? "" : " rtsDisabled"));
                // No href is written when the tab or the strip is disabled or there is no page, so
                // such a link cannot post back.
                if (tab.Enabled && IsEnabled && Page != null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                }
                tab.Attributes.AddAttributes(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                // Tab text is HTML-encoded, so markup in it shows as text; only top-level tabs are
                // rendered here, not their children.
                writer.Write(System.Web.HttpUtility.HtmlEncode(tab.Text));
                writer.RenderEndTag();
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadTabCollection Tabs
        {
            // Created on first access, with this strip as owner and null as the second argument.
            get { return tabs ?? (tabs = new RadTabCollection(this, null)); }
        }

        /// <summary>All tabs, each followed by its child tabs.</summary>
        public IList<RadTab> GetAllTabs()
        {
            List<RadTab> all = new List<RadTab>();
            AddTabs(Tabs, all);
            return all;
        }

        private static void AddTabs(IEnumerable<RadTab> tabs, List<RadTab> all)
        {
            // Depth-first, parent before children: tabs A (children A1, A2) and B give A, A1, A2,
            // B.
            foreach (RadTab tab in tabs)
            {
                all.Add(tab);
                AddTabs(tab.Tabs, all);
            }
        }

        /// <summary>The multi page MultiPageID names, found in the strip's naming container; null when there is none.</summary>
        [Browsable(false)]
        public RadMultiPage MultiPage
        {
            get
            {
                // The lookup runs on every access and only within the naming container, so a multi
                // page in another container is not found; a control of another type also yields
                // null through the as cast.
                if (string.IsNullOrEmpty(MultiPageID) || NamingContainer == null)
                {
                    return null;
                }
                return NamingContainer.FindControl(MultiPageID) as RadMultiPage;
            }
        }

        /// <summary>The index of the selected tab.</summary>
        public virtual int SelectedIndex
        {
            // Defaults to 0, the first tab; setting it does not check the range.
            get { return GetViewStateValue("SelectedIndex", 0); }
            set { ViewState["SelectedIndex"] = value; }
        }

        public virtual string MultiPageID
        {
            get { return GetViewStateValue("MultiPageID", string.Empty); }
            set { ViewState["MultiPageID"] = value; }
        }

        public virtual TabStripAlign Align
        {
            get { return GetViewStateValue("Align", default(TabStripAlign)); }
            set { ViewState["Align"] = value; }
        }

        public virtual TabStripOrientation Orientation
        {
            get { return GetViewStateValue("Orientation", default(TabStripOrientation)); }
            set { ViewState["Orientation"] = value; }
        }

        public virtual TabStripScrollButtonsPosition ScrollButtonsPosition
        {
            get { return GetViewStateValue("ScrollButtonsPosition", default(TabStripScrollButtonsPosition)); }
            set { ViewState["ScrollButtonsPosition"] = value; }
        }

        public virtual bool PerTabScrolling
        {
            get { return GetViewStateValue("PerTabScrolling", false); }
            set { ViewState["PerTabScrolling"] = value; }
        }

        public virtual bool ReorderTabsOnSelect
        {
            get { return GetViewStateValue("ReorderTabsOnSelect", false); }
            set { ViewState["ReorderTabsOnSelect"] = value; }
        }
    }

    public delegate void RadTabStripEventHandler(object sender, RadTabStripEventArgs e);

    /// <summary>A tab of the strip was clicked.</summary>
    public class RadTabStripEventArgs : EventArgs
    {
        public RadTabStripEventArgs(RadTab tab)
        {
            // Tab is set only here, because its setter is private.
            Tab = tab;
        }

        public RadTab Tab { get; private set; }
    }
}
