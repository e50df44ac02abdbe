/*
 * Renders a panel of link-button tabs and tracks the selection through each item's Selected flag.
 * The Tabs collection and the panel's Controls mirror each other: inserting or removing through
 * Tabs calls AddTabsStripItem or RemoveTabsStripItem, which also hook or unhook each tab's Command
 * event. A tab click arrives in OnTabStripItemCommand, which raises the cancellable
 * SelectedIndexChanging, moves the selection and then raises SelectedIndexChanged. Three lazily
 * created styles are saved in view state next to the panel's own state, and Render merges one of
 * them into each tab according to its enabled and selected flags.
 */
namespace SelleZo.Sequence.Design.Web.UI.WebControls {
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    [
        ParseChildren(true, "Tabs"),
        Themeable(true)
    ]
    public class TabStrip : Panel, INamingContainer {

        /// <summary>
        /// Keys into the Events handler list; one shared static object per event lets each instance
        /// store its handlers under the same key.
        /// </summary>
        private static readonly object eventSelectedIndexChanging = new object();

        private static readonly object eventSelectedIndexChanged = new object();

        /// <summary>
        /// Created by the Tabs getter on first read; the SelectedIndex setter uses this field
        /// directly.
        /// </summary>
        private TabStripItemCollection tabs;

        private Style tabStyle;

        private Style tabSelectedStyle;

        private Style tabDisabledStyle;

        /// <summary>
        /// Gets the tabs
        /// </summary>
        /// <value>The tabs</value>
        [PersistenceMode(PersistenceMode.InnerDefaultProperty), MergableProperty(false)]
        public TabStripItemCollection Tabs {

            // The collection is created on first read, and EnsureChildControls then runs on every
            // read.
            get {
                if (this.tabs == null) {
                    this.tabs = new TabStripItemCollection(this);
                }
                
                this.EnsureChildControls();

                return this.tabs;
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected item
        /// </summary>
        /// <value>The index of the selected tab.</value>
        [Browsable(true), DefaultValue(-1)]
        public int SelectedIndex {
            // Computed on each read by scanning the tabs; -1 when no tab is selected.
            get {
                return this.GetSelectedIndex();
            }
            set {
                // Valid range is 0 to Count-1, so with three tabs an assignment of 3 throws; -1
                // cannot be assigned even though the getter can return it.
                if (0 > value || value >= this.tabs.Count) {
                    throw new System.ArgumentOutOfRangeException("value");
                }

                // Clears the first currently selected tab before flagging the new one; selecting
                // the already selected index clears it and sets it again, leaving it selected.
                int currentSelectedIndex = this.GetSelectedIndex();
                if (currentSelectedIndex != -1 && currentSelectedIndex < this.tabs.Count) {
                    this.tabs[currentSelectedIndex].Selected = false;
                }

                this.tabs[value].Selected = true;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style TabStyle {
            // Created on first access; if view-state tracking has already begun, the new style
            // starts tracking too so its later changes are saved. The two styles below follow the
            // same pattern.
            get {
                if (object.Equals(null, this.tabStyle)) {
                    this.tabStyle = new Style();
                    if (base.IsTrackingViewState) {
                        ((IStateManager)this.tabStyle).TrackViewState();
                    }
                }

                return this.tabStyle;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style TabSelectedStyle {
            get {
                if (object.Equals(null, this.tabSelectedStyle)) {
                    this.tabSelectedStyle = new Style();
                    if (base.IsTrackingViewState) {
                        ((IStateManager)this.tabSelectedStyle).TrackViewState();
                    }
                }

                return this.tabSelectedStyle;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style TabDisabledStyle {
            get {
                if (object.Equals(null, this.tabDisabledStyle)) {
                    this.tabDisabledStyle = new Style();
                    if (base.IsTrackingViewState) {
                        ((IStateManager)this.tabDisabledStyle).TrackViewState();
                    }
                }

                return this.tabDisabledStyle;
            }
        }

        /// <summary>
        /// An event called when selected index changed
        /// </summary>
        public event System.EventHandler SelectedIndexChanged {
            add { this.Events.AddHandler(eventSelectedIndexChanged, value); }
            remove { this.Events.RemoveHandler(eventSelectedIndexChanged, value); }
        }

        public event System.EventHandler<System.ComponentModel.CancelEventArgs> SelectedIndexChanging {
            add { this.Events.AddHandler(eventSelectedIndexChanging, value); }
            remove { this.Events.RemoveHandler(eventSelectedIndexChanging, value); }
        }

        /// <summary>
        /// Selects through the click path with null args, so the validation check is skipped but
        /// SelectedIndexChanging can still cancel; an index out of range throws from the Tabs
        /// indexer.
        /// </summary>
        public void Select(int index) {
            TabStripItem tab = this.Tabs[index];
            this.OnTabStripItemCommand(tab, null);
        }

        /// <summary>
        /// Inserting at the same position keeps Controls in step with Tabs, which
        /// OnTabStripItemCommand relies on when it maps a tab to its index with Controls.IndexOf.
        /// </summary>
        internal void AddTabsStripItem(int index, TabStripItem item) {
            this.Controls.AddAt(index, item);
            item.Command += new System.Web.UI.WebControls.CommandEventHandler(this.OnTabStripItemCommand);
        }

        internal void RemoveTabsStripItem(int index) {
            this.Tabs[index].Command -= new System.Web.UI.WebControls.CommandEventHandler(this.OnTabStripItemCommand);
            this.Controls.RemoveAt(index);
        }

        /// <summary>
        /// Gives the panel a Controls collection that rejects any child that is not a TabStripItem.
        /// </summary>
        protected override System.Web.UI.ControlCollection CreateControlCollection() {
            return new TabStripItemControlCollection(this);
        }

        /// <summary>
        /// Expects the array shape written by SaveViewState: slot 0 for the panel's own state,
        /// slots 1 to 3 for the three styles.
        /// </summary>
        protected override void LoadViewState(object savedState) {
            if (!object.Equals(null, savedState)) {
                object[] states = (object[])savedState;
                if (!object.Equals(states[0], savedState)) {
                    base.LoadViewState(states[0]);
                }
                // Going through the style properties creates a missing style before its state is
                // loaded into it.
                if (!object.Equals(null, states[1])) {
                    ((IStateManager)this.TabStyle).LoadViewState(states[1]);
                }
                if (!object.Equals(null, states[2])) {
                    ((IStateManager)this.TabSelectedStyle).LoadViewState(states[2]);
                }
                if (!object.Equals(null, states[3])) {
                    ((IStateManager)this.TabDisabledStyle).LoadViewState(states[3]);
                }
            }
        }

        protected override object SaveViewState() {
            object baseState = base.SaveViewState();
            // A style never accessed is saved as null, which LoadViewState then skips.
            object tabState = (!object.Equals(null, this.tabStyle)) ? ((IStateManager)this.tabStyle).SaveViewState() : null;
            object selectedState = (!object.Equals(null, this.tabSelectedStyle)) ? ((IStateManager)this.tabSelectedStyle).SaveViewState() : null;
            object disabledState = (!object.Equals(null, this.tabDisabledStyle)) ? ((IStateManager)this.tabDisabledStyle).SaveViewState() : null;
            return new object[] { baseState, tabState, selectedState, disabledState, null };
        }

        /// <summary>
        /// Styles that already exist start tracking together with the panel; ones created later are
        /// started by their getters.
        /// </summary>
        protected override void TrackViewState() {
            base.TrackViewState();
            if (!object.Equals(null, this.tabStyle)) {
                ((IStateManager)this.tabStyle).TrackViewState();
            }
            if (!object.Equals(null, this.tabSelectedStyle)) {
                ((IStateManager)this.tabSelectedStyle).TrackViewState();
            }
            if (!object.Equals(null, this.tabDisabledStyle)) {
                ((IStateManager)this.tabDisabledStyle).TrackViewState();
            }
        }

        protected override void Render(HtmlTextWriter writer) {
            // Runs on every render: disabled wins over selected, and an enabled unselected tab
            // gets TabStyle. MergeStyle copies only properties the tab has not set itself, so a
            // tab's own style settings win.
            foreach (TabStripItem tab in this.Tabs) {
                if (!tab.Enabled) {
                    tab.MergeStyle(this.TabDisabledStyle);
                }
                else if (tab.Selected) {
                    tab.MergeStyle(this.TabSelectedStyle);
                }
                else {
                    tab.MergeStyle(this.TabStyle);
                }
            }

            base.Render(writer);
        }

        /// <summary>
        /// Handles both real clicks, wired in AddTabsStripItem, and calls from Select, which pass
        /// null args.
        /// </summary>
        protected virtual void OnTabStripItemCommand(object sender, CommandEventArgs e) {
            TabStripItem item = (TabStripItem)sender;

            // Tabs that cause validation do not switch on a click while the page is invalid.
            if (item.CausesValidation && e != null && !this.Page.IsValid) {
                return;
            }
            if (this.OnSelectedIndexChanging()) {
                // The assignment goes through the SelectedIndex setter, which range-checks the
                // index and clears the old selection.
                this.SelectedIndex = this.Controls.IndexOf(item);
                this.OnSelectedIndexChanged();
            }
        }

        /// <summary>
        /// Returns true unless a handler set Cancel; with no handlers attached the change goes
        /// ahead.
        /// </summary>
        private bool OnSelectedIndexChanging() {
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
            System.EventHandler<System.ComponentModel.CancelEventArgs> handler = (System.EventHandler<System.ComponentModel.CancelEventArgs>)this.Events[eventSelectedIndexChanging];
            if (handler != null) {
                handler(this, e);
            }

            return !e.Cancel;
        }

        private void OnSelectedIndexChanged() {
            System.EventHandler handler = (System.EventHandler)this.Events[eventSelectedIndexChanged];
            if (handler != null) {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the first selected tab found, e.g. with tabs 1 and 2 both flagged it returns 1.
        /// </summary>
        private int GetSelectedIndex() {
            if (this.Tabs != null) {
                for (int i = 0; i < this.Tabs.Count; i++) {
                    if (this.Tabs[i].Selected) {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Serves as the panel's Controls collection; Add and AddAt throw ArgumentException for
        /// anything but a TabStripItem.
        /// </summary>
        protected class TabStripItemControlCollection : ControlCollection {

            /// <summary>Initializes a new instance of the <see cref="T:System.Web.UI.ControlCollection"></see> class.</summary>
            /// <param name="owner">The server control that owns the collection.</param>
            internal TabStripItemControlCollection(TabStrip owner)
                : base(owner) {
            }

            public override void Add(Control child) {
                if (!(child is TabStripItem)) {
                    string details = "child";
                    throw new System.ArgumentException(details);
                }
                base.Add(child);
            }

            public override void AddAt(int index, Control child) {
                if (!(child is TabStripItem)) {
                    string details = "child";
                    throw new System.ArgumentException(details);
                }
                base.AddAt(index, child);
            }

        }
    }
}
