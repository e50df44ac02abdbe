/*
 * Renders a toolbox as a div of ToolboxTab children, filled from the toolbox service registered
 * under ToolboxId. On the first non-postback request PopulateTabs builds one tab per service
 * category, or, when given search text, a single "Search Results" tab of the items whose display
 * name contains that text. Each tab passes through the cancellable ToolboxTabCreating event before
 * it is added and filled with ToolboxItem controls. Across postbacks only the tab count is saved
 * in view state, and CreateChildControls recreates that many empty tabs for the saved child state
 * to load into; the Initialized flag stops repopulation.
 */
namespace SelleZo.Sequence.Design.Web.UI.WebControls {
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    [
        ParseChildren(typeof(ToolboxTab))
    ]
    public sealed class ToolboxContainer : CompositeControl, INamingContainer {

        /// <summary>
        /// Tab count read back from view state; zero on a first request, which makes
        /// CreateChildControls fall back to the base behaviour.
        /// </summary>
        int tabsCount;

        public event EventHandler<ToolboxTabCreatingEventArgs> ToolboxTabCreating;

        public ToolboxContainer() {
            this.tabsCount = 0;
        }

        /// <summary>
        /// Set once the tabs have been populated; PopulateTabs does nothing while it is true, so
        /// repopulating needs it reset first.
        /// </summary>
        public bool Initialized {
            get {
                return this.ViewState.Get<bool>("Initialized");
            }
            set {
                this.ViewState.Set<bool>("Initialized", value);
            }
        }

        public string ToolboxId {
            get {
                return this.ViewState.Get<string>("ToolboxId");
            }
            set {
                this.ViewState.Set<string>("ToolboxId", value);
            }
        }

        public bool IsReadOnly {
            get {
                return this.ViewState.Get<bool>("IsReadOnly", false);
            }
            set {
                this.ViewState.Set<bool>("IsReadOnly", value);
            }
        }

        /// <summary>Gets a ToolboxTabCollection of all ToolboxTab objects stored in the ToolboxContainer object.</summary>
        /// <returns>A ToolboxTabCollection of all the ToolboxTab objects contained within the ToolboxContainer object.</returns>
        [PersistenceMode(PersistenceMode.InnerDefaultProperty), Browsable(false)]
        public ToolboxTabCollection Tabs {
            get {
                // The cast holds because CreateControlCollection supplies a ToolboxTabCollection.
                return (ToolboxTabCollection)this.Controls;
            }
        }

        protected override HtmlTextWriterTag TagKey {
            get {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override string TagName {
            get {
                return "div";
            }
        }

        protected override void LoadViewState(object savedState) {

            if (savedState != null) {
                object[] state = (object[])savedState;
                base.LoadViewState(state[0]);

                this.tabsCount = (int)state[1];
            }

        }

        protected override object SaveViewState() {
            // Saves the live child count, e.g. four tabs give { baseState, 4 }, and LoadViewState
            // restores tabsCount to 4.
            return new object[] { base.SaveViewState(), this.Controls.Count };
        }

        protected override void CreateChildControls() {
            this.Controls.Clear();

            if (this.tabsCount == 0) {
                base.CreateChildControls();
            }
            else {
                for (int i = 0; i < this.tabsCount; i++) {
                    new ToolboxTab();
                    this.Tabs.Add(new ToolboxTab());
                }
            }
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            // First request only: fills the tabs when a toolbox id is set and marks the control
            // initialized either way, so later postbacks keep the tabs rebuilt from view state.
            if (this.Page != null && !this.Page.IsPostBack && !this.Initialized) {
                if (!string.IsNullOrEmpty(this.ToolboxId)) {
                    this.PopulateTabs(string.Empty);
                }
                this.Initialized = true;
            }
            // Registered on every request, including partial postbacks through ScriptManager.
            ScriptManager.RegisterStartupScript(this, typeof(Toolbox), "AppendActiveCategory", "AppendActiveCategoryItems(null, true);", true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer) {
            base.AddAttributesToRender(writer);
            // Writes the id as a custom toolboxId attribute on the div, so the rendered markup
            // carries it.
            writer.AddAttribute("toolboxId", this.ToolboxId);
        }

        protected override void Render(HtmlTextWriter writer) {
            if (string.IsNullOrEmpty(this.CssClass)) {
                // A default class is used only when none is set; the assignment stays on the
                // control.
                this.CssClass = "toolbox";
            }

            base.Render(writer);
        }

        protected override void AddParsedSubObject(object obj) {
            // Literal controls from markup whitespace are dropped; any other type throws an
            // HttpException naming that type.
            if (obj is ToolboxTab) {
                this.Controls.Add((ToolboxTab)obj);
            }
            else if (obj is LiteralControl) {
                // ignore the default whitespace
            }
            else {
                throw new HttpException(String.Format("Toolbox cannot have children of type '{0}'.  It can only have children of type ToolboxTab.", obj.GetType().Name));
            }
        }

        protected override ControlCollection CreateControlCollection() {
            return new ToolboxTabCollection(this);
        }

        /// <summary>
        /// PopulateTabs clears the tabs before rebuilding; blank or whitespace text gives the full
        /// category view, any other text a search. The service is looked up by id on each call.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Designed to not cause the error page to shown to the user by swallowing general exceptions.")]
        public void PopulateTabs(string text) {
            if (!this.Initialized && this.Page != null) {
                string toolboxId = this.ToolboxId;
                if (!string.IsNullOrEmpty(toolboxId)) {
                    var toolboxService = SelleZo.Sequence.Design.Web.UI.Shell.ToolboxService.GetRegisteredToolboxService(toolboxId);
                    
                    this.Tabs.Clear();
                    if (string.IsNullOrWhiteSpace(text)) {
                        foreach (string category in toolboxService.CategoryNames) {
                            ToolboxTab tab = new ToolboxTab();
                            tab.Category = category;
                            this.PopulateToolboxItem(toolboxService, tab, toolboxService.GetToolboxItems(category), string.Empty, this.IsReadOnly);

                        }
                    }
                    else {
                        ToolboxTab tab = new ToolboxTab();
                        tab.Category = "Search Results";
                        tab.ShowExpandIcon = false;
                        tab.IsCancellable = false;
                        // Case-insensitive substring match on the display name, e.g. "del" matches
                        // "Delay Step".
                        var item = from i in toolboxService.GetToolboxItems() where i.DisplayName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 select i;
                        
                        this.PopulateToolboxItem(toolboxService, tab, item, text, this.IsReadOnly);
                    }
                }
                // Set even when no toolbox id is set, so each call runs only once until
                // Initialized is reset.
                this.Initialized = true;
            }
        }

        private void PopulateToolboxItem(SelleZo.Sequence.Design.Web.UI.Shell.ToolboxService service, ToolboxTab tab, System.Collections.Generic.IEnumerable<SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem> items, string highlightedText, bool isReadOnly) {
            ToolboxTabCreatingEventArgs e = new ToolboxTabCreatingEventArgs(tab);
            this.OnToolboxTabCreating(e);

            // A cancelled tab is neither added nor filled.
            if (!e.Cancel) {
                // The tab joins Tabs before its items are created, so they are added to a tab
                // already in the control tree.
                this.Tabs.Add(tab);
                foreach (SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem item in items) {
                    // Each item gets the search text so its HighlightedText can mark the matches.
                    ToolboxItem toolboxItem = new ToolboxItem(highlightedText);
                    if (isReadOnly) {
                        toolboxItem.Enabled = false;
                    }
                    tab.Items.Add(toolboxItem);

                    toolboxItem.ToolId = item.ToolId;
                    // The name is HTML-encoded here because ToolboxItem's literal writes its text
                    // unchanged; with search text it is then replaced by the bold-marked form of
                    // that encoded name.
                    toolboxItem.DisplayName = System.Web.HttpUtility.HtmlEncode(item.DisplayName);
                    if (!string.IsNullOrWhiteSpace(highlightedText)) {
                        toolboxItem.DisplayName = toolboxItem.HighlightedText;
                    }
                    string d = item.Description;
                    // A null, empty or whitespace-only description falls back to the unencoded
                    // display name as tooltip.
                    if (d != null && d.Trim().Length > 0) {
                        toolboxItem.ToolTip = d;
                    }
                    else {
                        toolboxItem.ToolTip = item.DisplayName;
                    }

                    // Items without a bitmap get a fixed tool id in the handler URL in place of
                    // their own.
                    if (item.Bitmap != null) {
                        toolboxItem.ImageUrl = "~/Web/UI/Shell/ToolboxImageHandler.ashx?toolboxId=" + service.ToolboxId + "&toolId=" + item.ToolId + "&v=8.0.0.0";
                    }
                    else {
                        toolboxItem.ImageUrl = "~/Web/UI/Shell/ToolboxImageHandler.ashx?toolboxId=" + service.ToolboxId + "&toolId=26&v=8.0.0.0";
                    }
                }
            }
        }

        /// <summary>
        /// Raises the event only when a handler is attached; a handler can set Cancel on the args
        /// to drop the tab.
        /// </summary>
        private void OnToolboxTabCreating(ToolboxTabCreatingEventArgs args) {
            if (this.ToolboxTabCreating != null) {
                this.ToolboxTabCreating(this, args);
            }
        }
    }
}
