using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    [ParseChildren(true, "Tabs"), Themeable(true)]
    public class TabStrip : WebControl, INamingContainer
    {
        private static readonly object eventSelectedIndexChanged = new object();

        private TabStripItemCollection tabs;
        private Style tabStyle;
        private Style selectedTabStyle;
        private Style disabledTabStyle;

        public TabStrip()
            : base(HtmlTextWriterTag.Div)
        {
        }
                
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [MergableProperty(false)]
        public TabStripItemCollection Tabs
        {
            get
            {
                if (this.tabs == null)
                {
                    this.tabs = new TabStripItemCollection(this);
                }

                return this.tabs;
            }
        }

        [Browsable(true)]
        [DefaultValue(-1)]
        public int SelectedIndex
        {
            get
            {
                return this.GetSelectedIndex();
            }
            set
            {
                if (0 > value || value >= tabs.Count)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                int index = this.GetSelectedIndex();
                if (index != -1 && index < tabs.Count)
                {
                    tabs[index].Selected = false;
                }
                tabs[value].Selected = true;
            }
        }

        [Browsable(false)]
        public TabStripItem SelectedTab
        {
            get
            {
                int index = this.GetSelectedIndex();
                return index != -1 ? this.Tabs[index] : null;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style TabStyle
        {
            get
            {
                if (object.Equals(null, this.tabStyle))
                {
                    this.tabStyle = new Style();
                    if (this.IsTrackingViewState)
                    {
                        ((IStateManager)this.tabStyle).TrackViewState();
                    }
                }
                return this.tabStyle;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style SelectedTabStyle
        {
            get
            {
                if (object.Equals(null, this.selectedTabStyle))
                {
                    this.selectedTabStyle = new Style();
                    if (this.IsTrackingViewState)
                    {
                        ((IStateManager)this.selectedTabStyle).TrackViewState();
                    }
                }
                return this.selectedTabStyle;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style DisabledTabStyle
        {
            get
            {
                if (object.Equals(null, this.disabledTabStyle))
                {
                    this.disabledTabStyle = new Style();
                    if (this.IsTrackingViewState)
                    {
                        ((IStateManager)this.disabledTabStyle).TrackViewState();
                    }
                }
                return this.disabledTabStyle;
            }
        }

        public event EventHandler SelectedIndexChanged
        {
            add
            {
                Events.AddHandler(eventSelectedIndexChanged, value);
            }
            remove
            {
                Events.RemoveHandler(eventSelectedIndexChanged, value);
            }
        }

        public void Select(int index)
        {
            TabStripItem tab = this.Tabs[index];
            OnTabStripItemCommand(tab, null);
        }

        protected override ControlCollection CreateControlCollection()
        {
            return new TabStripItemControlCollection(this);
        }

        protected override void AddedControl(Control control, int index)
        {
            base.AddedControl(control, index);

            ((TabStripItem)control).Command +=
                new CommandEventHandler(this.OnTabStripItemCommand);
        }

        protected override void RemovedControl(Control control)
        {
            base.RemovedControl(control);

            ((TabStripItem)control).Command -=
                new CommandEventHandler(this.OnTabStripItemCommand);
        }

        protected override void LoadViewState(object savedState)
        {
            if (!object.Equals(null, savedState))
            {
                object[] states = (object[])savedState;

                if (!object.Equals(states[0], savedState))
                {
                    base.LoadViewState(states[0]);
                }

                if (!object.Equals(null, states[1]))
                {
                    ((IStateManager)this.TabStyle).LoadViewState(states[1]);
                }

                if (!object.Equals(null, states[2]))
                {
                    ((IStateManager)this.SelectedTabStyle).LoadViewState(states[2]);
                }

                if (!object.Equals(null, states[3]))
                {
                    ((IStateManager)this.DisabledTabStyle).LoadViewState(states[3]);
                }
            }
        }

        protected override object SaveViewState()
        {
            object state = base.SaveViewState();
            object tabStyleState = !object.Equals(null, this.tabStyle)
                ? ((IStateManager)this.tabStyle).SaveViewState()
                : null;
            object selectedTabStyleState = !object.Equals(null, this.selectedTabStyle)
                ? ((IStateManager)this.selectedTabStyle).SaveViewState()
                : null;
            object disabledTabStyleState = !object.Equals(null, this.disabledTabStyle)
                ? ((IStateManager)this.disabledTabStyle).SaveViewState()
                : null;

            return new object[5] { state, tabStyleState, selectedTabStyleState, disabledTabStyleState, null };
        }

        protected override void TrackViewState()
        {
            base.TrackViewState();
            if (!object.Equals(null, this.tabStyle))
            {
                ((IStateManager)this.tabStyle).TrackViewState();
            }
            if (!object.Equals(null, this.selectedTabStyle))
            {
                ((IStateManager)this.selectedTabStyle).TrackViewState();
            }
            if (!object.Equals(null, this.disabledTabStyle))
            {
                ((IStateManager)this.disabledTabStyle).TrackViewState();
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.tabs != null)
            {
                foreach (TabStripItem tab in this.tabs)
                {
                    if (!tab.Enabled)
                    {
                        tab.MergeStyle(this.DisabledTabStyle);
                    }
                    else if (tab.Selected)
                    {
                        tab.MergeStyle(this.SelectedTabStyle);
                    }
                    else
                    {
                        tab.MergeStyle(this.TabStyle);
                    }
                }
            }

            base.Render(writer);
        }        

        protected virtual void OnTabStripItemCommand(object sender, CommandEventArgs e)
        {
            TabStripItem tab = (TabStripItem)sender;
            if (tab.CausesValidation && !this.Page.IsValid)
            {
                return;
            }

            this.SelectedIndex = this.Controls.IndexOf(tab);
            this.OnSelectedIndexChanged();
        }

        private void OnSelectedIndexChanged()
        {
            EventHandler selectedIndexChanged =
                (EventHandler)Events[eventSelectedIndexChanged];

            if (selectedIndexChanged != null)
            {
                selectedIndexChanged(this, EventArgs.Empty);
            }
        }

        private int GetSelectedIndex()
        {
            if (this.Tabs != null)
            {
                for (int i = 0; i < this.Tabs.Count; ++i)
                {
                    if (this.Tabs[i].Selected)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        class TabStripItemControlCollection : ControlCollection
        {
            internal TabStripItemControlCollection(TabStrip owner)
                : base(owner) { }

            public override void Add(Control child)
            {
                if (!(child is TabStripItem))
                {
                    throw new ArgumentException("child");
                }

                base.Add(child);
            }

            public override void AddAt(int index, Control child)
            {
                if (!(child is TabStripItem))
                {
                    throw new ArgumentException("child");
                }

                base.AddAt(index, child);
            }
        }
    }    

    public class TabStripItem : LinkButton
    {
        public bool Selected
        {
            get { return ViewState.Get("Selected", false); }
            set { ViewState.Set<bool>("Selected", value); }
        }
    }

    public class TabStripItemCollection : Collection<TabStripItem>
    {
        private TabStrip owner;

        public TabStripItemCollection(TabStrip owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TabStripItem item)
        {
            base.InsertItem(index, item);
            this.owner.Controls.AddAt(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.owner.Controls.RemoveAt(index);
        }

        protected override void SetItem(int index, TabStripItem item)
        {
            base.SetItem(index, item);
            this.owner.Controls.RemoveAt(index);
            this.owner.Controls.AddAt(index, item);
        }

        protected override void ClearItems()
        {
            this.owner.Controls.Clear();
            base.ClearItems();
        }
    }
    
    [ParseChildren(true, "Items"), Themeable(true)]
    public class ToolBar : WebControl, INamingContainer
    {
        private ToolBarItemCollection items;
        private Style itemStyle;
        private Style disabledItemStyle;

        public ToolBar()
            : base(HtmlTextWriterTag.Div)
        {
        }

        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [MergableProperty(false)]
        public ToolBarItemCollection Items
        {
            get
            {
                if (this.items == null)
                {
                    this.items = new ToolBarItemCollection(this);
                }

                return this.items;
            }
        }
                
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style ItemStyle
        {
            get
            {
                if (object.Equals(null, this.itemStyle))
                {
                    this.itemStyle = new Style();
                    if (this.IsTrackingViewState)
                    {
                        ((IStateManager)this.itemStyle).TrackViewState();
                    }
                }
                return this.itemStyle;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style DisabledItemStyle
        {
            get
            {
                if (object.Equals(null, this.disabledItemStyle))
                {
                    this.disabledItemStyle = new Style();
                    if (this.IsTrackingViewState)
                    {
                        ((IStateManager)this.disabledItemStyle).TrackViewState();
                    }
                }
                return this.disabledItemStyle;
            }
        }
                
        protected override ControlCollection CreateControlCollection()
        {
            return new ToolBarItemControlCollection(this);
        }

        protected override void AddedControl(Control control, int index)
        {
            base.AddedControl(control, index);

            ((ToolBarItem)control).Command +=
                new CommandEventHandler(this.OnToolBarItemCommand);
        }

        protected override void RemovedControl(Control control)
        {
            base.RemovedControl(control);

            ((ToolBarItem)control).Command -=
                new CommandEventHandler(this.OnToolBarItemCommand);
        }

        protected override void LoadViewState(object savedState)
        {
            if (!object.Equals(null, savedState))
            {
                object[] states = (object[])savedState;

                if (!object.Equals(states[0], savedState))
                {
                    base.LoadViewState(states[0]);
                }

                if (!object.Equals(null, states[1]))
                {
                    ((IStateManager)this.ItemStyle).LoadViewState(states[1]);
                }
                
                if (!object.Equals(null, states[2]))
                {
                    ((IStateManager)this.DisabledItemStyle).LoadViewState(states[2]);
                }
            }
        }

        protected override object SaveViewState()
        {
            object state = base.SaveViewState();
            object itemStyleState = !object.Equals(null, this.itemStyle)
                ? ((IStateManager)this.itemStyle).SaveViewState()
                : null;
            object disabledItemStyleState = !object.Equals(null, this.disabledItemStyle)
                ? ((IStateManager)this.disabledItemStyle).SaveViewState()
                : null;

            return new object[4] { state, itemStyleState, disabledItemStyleState, null };
        }

        protected override void TrackViewState()
        {
            base.TrackViewState();
            if (!object.Equals(null, this.itemStyle))
            {
                ((IStateManager)this.itemStyle).TrackViewState();
            }
            if (!object.Equals(null, this.disabledItemStyle))
            {
                ((IStateManager)this.disabledItemStyle).TrackViewState();
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.items != null)
            {
                foreach (ToolBarItem item in this.items)
                {
                    if (!item.Enabled)
                    {
                        item.MergeStyle(this.DisabledItemStyle);
                    }
                    else
                    {
                        item.MergeStyle(this.ItemStyle);
                    }
                }
            }

            base.Render(writer);
        }

        protected virtual void OnToolBarItemCommand(object sender, CommandEventArgs e)
        {
        }

        class ToolBarItemControlCollection : ControlCollection
        {
            internal ToolBarItemControlCollection(ToolBar owner)
                : base(owner) { }

            public override void Add(Control child)
            {
                if (!(child is ToolBarItem))
                {
                    throw new ArgumentException("child");
                }

                base.Add(child);
            }

            public override void AddAt(int index, Control child)
            {
                if (!(child is ToolBarItem))
                {
                    throw new ArgumentException("child");
                }

                base.AddAt(index, child);
            }
        }
    }
}
