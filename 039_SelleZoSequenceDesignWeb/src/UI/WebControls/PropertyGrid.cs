/*
 * Shows the browsable properties of one selected object as rows inside an UpdatePanel, each row
 * being a PropertyGridRow held by a private PropertyGridView. The object is set directly or, while
 * it is null, requested through the RetrieveSelectedObject event. CreateChildControls(bool) picks
 * a type descriptor (explicit custom descriptor, the object itself, or the TypeDescriptor
 * provider) and passes it to the view, which builds one row per property left after filtering. The
 * bindingRequired and refreshRequired flags carry a pending rebuild to OnPreRender. Rows are
 * rendered grouped by the current sort, and toolbar links post "Categorized" or "Alphabetical"
 * back to switch it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// Implements IPostBackEventHandler so the toolbar links, built with GetPostBackClientHyperlink
    /// on this control, arrive at RaisePostBackEvent; INamingContainer keeps row IDs unique per
    /// grid.
    /// </summary>
    public class PropertyGrid : UpdatePanel, INamingContainer, IPostBackEventHandler
    {
        /// <summary>
        /// Set when rows must be rebuilt from the object with refresh: by SetSelectedObject once
        /// children exist, by a sort change postback, and when no object could be obtained.
        /// OnPreRender checks it first.
        /// </summary>
        private bool bindingRequired;
        /// <summary>
        /// Set by OnRefreshGrid only while refresh is delayed; OnPreRender acts on it only if
        /// delayPropertyGridRefresh is still true at that point.
        /// </summary>
        private bool refreshRequired;
        /// <summary>
        /// The descriptor last chosen by CreateChildControls(bool) and handed to the view to
        /// enumerate properties.
        /// </summary>
        private ICustomTypeDescriptor descriptor;
        private PropertyGridView view;
        private object selectedObject;
        /// <summary>
        /// Optional override; when non-null it is used instead of the selected object's own
        /// descriptor.
        /// </summary>
        private ICustomTypeDescriptor customTypeDescriptor;
        /// <summary>
        /// Created lazily by ControlStyle; LoadViewState restores it from the second slot of the
        /// saved state array.
        /// </summary>
        private System.Web.UI.WebControls.Style style;
        /// <summary>
        /// Kept in a plain field, not view state, so it has to be set again on every request.
        /// </summary>
        private bool delayPropertyGridRefresh;
        public PropertyGrid()
        {
            // Conditional mode means an async postback re-renders this panel only when Update is
            // called (as OnRefreshGrid and OnPreRender do) or by its own triggers.
            UpdateMode = UpdatePanelUpdateMode.Conditional;
        }
        public bool IsReadOnly
        {
            get
            {
                return ViewState.Get<bool>("IsReadOnly");
            }
            set
            {
                ViewState.Set("IsReadOnly", value);
            }
        }
        /// <summary>
        /// Setting keeps the current CustomTypeDescriptor and always requests a refresh.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                return selectedObject;
            }
            set
            {
                SetSelectedObject(value, customTypeDescriptor, true);
            }
        }
        /// <summary>
        /// Setting keeps the current selected object and always requests a refresh.
        /// </summary>
        public ICustomTypeDescriptor CustomTypeDescriptor
        {
            get
            {
                return customTypeDescriptor;
            }
            set
            {
                SetSelectedObject(selectedObject, value, true);
            }
        }
        /// <summary>
        /// Created on first access; if view state is already being tracked, tracking is started on
        /// the new style so later changes to it are recorded.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Style ControlStyle
        {
            get
            {
                if (style == null)
                {
                    style = new System.Web.UI.WebControls.Style();
                    if (IsTrackingViewState)
                    {
                        ((System.Web.UI.IStateManager)style).TrackViewState();
                    }
                }
                return style;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ControlStyleCreated
        {
            // Lets CssClass, Height and Width return their empty defaults without allocating a
            // style just to read it.
            get
            {
                return style != null;
            }
        }
        [Category("Appearance")]
        [Browsable(true)]
        public string CssFileLocation
        {
            get
            {
                return ViewState.Get<string>("CssFileLocation");
            }
            set
            {
                ViewState.Set("CssFileLocation", value);
            }
        }
        [Category("Appearance")]
        [CssClassProperty]
        [DefaultValue("")]
        public virtual string CssClass
        {
            get
            {
                if (!ControlStyleCreated)
                {
                    return string.Empty;
                }
                return ControlStyle.CssClass;
            }
            set
            {
                ControlStyle.CssClass = value;
            }
        }
        [Category("Layout")]
        [DefaultValue(typeof(Unit), "")]
        public virtual Unit Height
        {
            get
            {
                if (!ControlStyleCreated)
                {
                    return Unit.Empty;
                }
                return ControlStyle.Height;
            }
            set
            {
                ControlStyle.Height = value;
            }
        }
        [Category("Layout")]
        [DefaultValue(typeof(Unit), "")]
        public virtual Unit Width
        {
            get
            {
                if (!ControlStyleCreated)
                {
                    return Unit.Empty;
                }
                return ControlStyle.Width;
            }
            set
            {
                ControlStyle.Width = value;
            }
        }
        public virtual PropertyGridSort PropertySort
        {
            get
            {
                return ViewState.Get<PropertyGridSort>("PropertySort", PropertyGridSort.Categorized);
            }
            set
            {
                ViewState.Set("PropertySort", value);
            }
        }
        /// <summary>
        /// The sort applied when the "Categorized" toolbar link is used. NoSort and Alphabetical
        /// are rejected because they do not group by category, so the Categorized button would
        /// never appear selected.
        /// </summary>
        public virtual PropertyGridSort DefaultCategorizedPropertySort
        {
            get
            {
                return ViewState.Get<PropertyGridSort>("DefaultCategorizedPropertySort", PropertyGridSort.AlphabeticalCategorizedAlphabetical);
            }
            set
            {
                if (value == PropertyGridSort.NoSort || value == PropertyGridSort.Alphabetical)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                ViewState.Set("DefaultCategorizedPropertySort", value);
            }
        }
        public bool DelayPropertyGridRefresh
        {
            get
            {
                return delayPropertyGridRefresh;
            }
            set
            {
                delayPropertyGridRefresh = value;
            }
        }
        public bool ShowToolBar
        {
            get
            {
                // A missing entry reads as false, so the toolbar is hidden until ShowToolBar is
                // set.
                object value = ViewState["ShowToolBar"];
                return value != null && (bool)value;
            }
            set
            {
                ViewState["ShowToolBar"] = value;
            }
        }
        /// <summary>
        /// Raised by EnsureSelectedObject only while selectedObject is null; a handler supplies the
        /// object through SelectedObject or SetSelectedObject. If none does, the grid stays empty
        /// and bindingRequired stays set.
        /// </summary>
        public event EventHandler RetrieveSelectedObject;
        public event EventHandler RefreshView;
        public event EventHandler<PropertyValueChangingEventArgs> PropertyValueChanging;
        public event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged;
        public event EventHandler<PropertyGridFilterEventArgs> FilterProperties;
        public event EventHandler<PropertyGrigValidationErrorEventArgs> ValidationError;
        public event EventHandler PropertySortChanged;
        /// <summary>
        /// Passes a null descriptor, so unlike the SelectedObject setter this clears any
        /// CustomTypeDescriptor.
        /// </summary>
        public void SetSelectedObject(object selectedObject, bool refreshGrid)
        {
            SetSelectedObject(selectedObject, null, refreshGrid);
        }
        /// <summary>
        /// With refreshGrid, the view state held under the content container is discarded so stale
        /// row state is not loaded into rows built for the new object. Binding is flagged only when
        /// children already exist; otherwise the first CreateChildControls builds from the new
        /// object anyway.
        /// </summary>
        public void SetSelectedObject(object selectedObject, ICustomTypeDescriptor customTypeDescriptor, bool refreshGrid)
        {
            this.selectedObject = selectedObject;
            this.customTypeDescriptor = customTypeDescriptor;
            if (refreshGrid)
            {
                ((PropertyGridContentTemplateContainer)ContentTemplateContainer).ClearChildStateInternal();
                if (ChildControlsCreated)
                {
                    bindingRequired = true;
                }
            }
        }
        /// <summary>
        /// EnsureChildControls runs first so view exists; when reached from inside
        /// CreateChildControls the nested call does not recreate it. Clearing its controls removes
        /// every row.
        /// </summary>
        public void Invalidate()
        {
            this.EnsureChildControls();
            view.Controls.Clear();
        }
        /// <summary>
        /// With delayed refresh this only records the request for OnPreRender. Otherwise rows are
        /// rebuilt with refresh and Update forces this conditional panel into the async response.
        /// </summary>
        internal void OnRefreshGrid()
        {
            if (delayPropertyGridRefresh)
            {
                refreshRequired = true;
                return;
            }
            CreateChildControls(true);
            this.Update();
        }
        internal void OnRefreshView()
        {
            if (RefreshView != null)
            {
                RefreshView(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Returns false (blocking the change) when the grid is read-only, true when no handler is
        /// attached, otherwise the inverse of the handler's Cancel.
        /// </summary>
        internal bool OnPropertyValueChanging(PropertyDescriptor property)
        {
            if (IsReadOnly)
            {
                return false;
            }
            EventHandler<PropertyValueChangingEventArgs> handler = PropertyValueChanging;
            if (handler != null)
            {
                PropertyValueChangingEventArgs e = new PropertyValueChangingEventArgs(property);
                handler(this, e);
                return !e.Cancel;
            }
            return true;
        }
        internal void OnPropertyValueChanged(PropertyDescriptor property)
        {
            if (IsReadOnly)
            {
                return;
            }
            EventHandler<PropertyValueChangedEventArgs> handler = PropertyValueChanged;
            if (handler != null)
            {
                handler(this, new PropertyValueChangedEventArgs(property));
            }
        }
        internal void OnFilterProperties(PropertyGridFilterEventArgs e)
        {
            EventHandler<PropertyGridFilterEventArgs> handler = FilterProperties;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// A handler can mark the arguments as handled; the item that raised it throws when it is
        /// not.
        /// </summary>
        internal void OnValidationError(PropertyGrigValidationErrorEventArgs e)
        {
            EventHandler<PropertyGrigValidationErrorEventArgs> handler = ValidationError;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// A ScriptManager must be on the page, as GetCurrent is dereferenced. Custom-error
        /// redirects are turned off so an async postback failure returns to the client, where
        /// OnPropertyGridAsyncPostBackError has put the exception message.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateMode = UpdatePanelUpdateMode.Conditional;
            ScriptManager.GetCurrent(Page).AllowCustomErrorsRedirect = false;
            ScriptManager.GetCurrent(Page).AsyncPostBackError += OnPropertyGridAsyncPostBackError;
        }
        /// <summary>
        /// The view is added before the object is fetched, and rows are built with refresh false so
        /// they can reload their posted view state.
        /// </summary>
        protected override void CreateChildControls()
        {
            view = new PropertyGridView(this);
            ContentTemplateContainer.Controls.Add(view);
            EnsureSelectedObject();
            CreateChildControls(false);
        }
        /// <summary>
        /// The custom container exposes the protected ClearChildState to SetSelectedObject.
        /// </summary>
        protected override Control CreateContentTemplateContainer()
        {
            return new PropertyGridContentTemplateContainer();
        }
        /// <summary>
        /// Three paths: pending binding or no children yet rebuilds (with refresh only if
        /// bindingRequired). Otherwise a delayed refresh drops the selection and descriptor,
        /// re-raises RetrieveSelectedObject, rebuilds and calls Update. For example, a checkout
        /// failure during a change with DelayPropertyGridRefresh set only flags refreshRequired,
        /// and the rebuild happens here. If bindingRequired is also set, the first branch wins and
        /// the selection is kept.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (bindingRequired || !ChildControlsCreated)
            {
                CreateChildControls(bindingRequired);
            }
            else if (delayPropertyGridRefresh && refreshRequired)
            {
                customTypeDescriptor = null;
                selectedObject = null;
                bindingRequired = true;
                EnsureSelectedObject();
                CreateChildControls(true);
                this.Update();
            }
            base.OnPreRender(e);
            // The stylesheet link and error handler are added only on full requests, since an
            // async postback re-renders update panels and not the page head.
            if (!ScriptManager.GetCurrent(Page).IsInAsyncPostBack)
            {
                Page.ClientScript.RegisterUpdatePanelCallBackErrorHandler();
                string cssFilePath = CssFileLocation;
                if (string.IsNullOrEmpty(cssFilePath))
                {
                    cssFilePath = Page.ClientScript.GetWebResourceUrl(typeof(PropertyGrid), "SelleZo.Sequence.Design.Web.UI.WebControls.EmbeddedResources.PropertyGrid.Style.css");
                }
                // Placed in the page head when it is a server control, otherwise appended to the
                // form.
                LiteralControl cssLink = new LiteralControl("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + cssFilePath + "\"/>");
                HtmlHead head = Page.Header;
                if (head != null)
                {
                    head.Controls.Add(cssLink);
                }
                else
                {
                    Page.Form.Controls.Add(cssLink);
                }
            }
        }
        /// <summary>
        /// Expects the two-element array written by SaveViewState: slot 0 for the base panel, slot
        /// 1 for the style. A null state passes straight to the base.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState == null)
            {
                base.LoadViewState(null);
                return;
            }
            object[] state = (object[])savedState;
            base.LoadViewState(state[0]);
            if (state[1] != null)
            {
                ((System.Web.UI.IStateManager)ControlStyle).LoadViewState(state[1]);
            }
        }
        protected override object SaveViewState()
        {
            // Keeps the same array shape that LoadViewState reads.
            return new object[] { base.SaveViewState(), null };
        }
        /// <summary>
        /// Attributes queued on the writer attach to the next tag the base renders; during partial
        /// rendering they are not queued.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            if (!IsInPartialRendering)
            {
                ControlStyle.AddAttributesToRender(writer);
            }
            base.RenderChildren(writer);
        }
        /// <summary>
        /// Only the two toolbar arguments are handled; any other value is ignored. "Categorized"
        /// selects DefaultCategorizedPropertySort (AlphabeticalCategorizedAlphabetical unless
        /// changed), and both cases flag a rebuild for OnPreRender.
        /// </summary>
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == "Categorized" || eventArgument == "Alphabetical")
            {
                PropertySort = eventArgument == "Categorized" ? DefaultCategorizedPropertySort : PropertyGridSort.Alphabetical;
                bindingRequired = true;
                OnPropertySortChanged();
            }
        }
        protected virtual void OnPropertySortChanged()
        {
            if (PropertySortChanged != null)
            {
                PropertySortChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Copies the exception text into the message sent back for the failed async postback.
        /// </summary>
        private void OnPropertyGridAsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            ScriptManager.GetCurrent(Page).AsyncPostBackErrorMessage = e.Exception.Message;
        }
        private void EnsureSelectedObject()
        {
            if (selectedObject == null)
            {
                if (RetrieveSelectedObject != null)
                {
                    RetrieveSelectedObject(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Rows are always cleared first. With no object available, the grid stays empty and
        /// binding stays flagged for a later pass. Descriptor priority: explicit
        /// customTypeDescriptor, then the object when it implements ICustomTypeDescriptor, then the
        /// descriptor from TypeDescriptor's provider for that object.
        /// </summary>
        private void CreateChildControls(bool refresh)
        {
            this.Invalidate();
            EnsureSelectedObject();
            if (selectedObject == null)
            {
                bindingRequired = true;
                return;
            }
            if (customTypeDescriptor != null)
            {
                this.descriptor = customTypeDescriptor;
            }
            else if (selectedObject is ICustomTypeDescriptor)
            {
                this.descriptor = (ICustomTypeDescriptor)selectedObject;
            }
            else
            {
                var typeDescriptionProvider = TypeDescriptor.GetProvider(selectedObject);
                this.descriptor = typeDescriptionProvider.GetTypeDescriptor(selectedObject);
            }
            view.CreateChildControls(descriptor, refresh);
        }
        /// <summary>
        /// Forwards to the protected virtual method so subclasses can change postback handling.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }
        /// <summary>
        /// Holds one PropertyGridRow per property as its children and renders them as a table.
        /// </summary>
        private class PropertyGridView : WebControl
        {
            private PropertyGrid parent;
            public PropertyGridView(PropertyGrid parent)
            {
                this.parent = parent;
            }
            public override ControlCollection Controls
            {
                get
                {
                    this.EnsureChildControls();
                    return base.Controls;
                }
            }
            /// <summary>
            /// Nothing is written when there are no rows. Every child must be a PropertyGridRow
            /// because of the Cast. NoSort keeps creation order, Alphabetical sorts by display
            /// name, and the three categorized modes group by category.
            /// </summary>
            public override void RenderControl(HtmlTextWriter writer)
            {
                if (Controls.Count > 0)
                {
                    writer.AddAttribute("border", "0");
                    writer.AddAttribute("cellpadding", "0");
                    writer.AddAttribute("cellspacing", "0");
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
                    this.ControlStyle.AddAttributesToRender(writer);
                    writer.RenderBeginTag(HtmlTextWriterTag.Table);
                    if (parent.ShowToolBar)
                    {
                        RenderToolBar(writer);
                    }
                    var properties = Controls.Cast<PropertyGridRow>();
                    switch (parent.PropertySort)
                    {
                        case PropertyGridSort.NoSort:
                            RenderProperties(properties, writer);
                            break;
                        case PropertyGridSort.Alphabetical:
                            RenderProperties(properties.OrderBy(p => p.PropertyDescriptor.DisplayName), writer);
                            break;
                        case PropertyGridSort.Categorized:
                        case PropertyGridSort.CategorizedAlphabetical:
                        case PropertyGridSort.AlphabeticalCategorizedAlphabetical:
                            RenderProperties(parent.PropertySort, properties, writer);
                            break;
                    }
                    writer.RenderEndTag();
                }
            }
            /// <summary>
            /// Writes one toolbar row with two image links. The link for the active sort gets the
            /// selected class and no href; the other posts back. If PropertySort is Categorized
            /// while the default is AlphabeticalCategorizedAlphabetical, neither link is marked
            /// selected. Each AddAttribute applies to the next RenderBeginTag.
            /// </summary>
            private void RenderToolBar(HtmlTextWriter writer)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddAttribute("colspan", "2");
                writer.AddAttribute("class", "pgToolBar");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                if (parent.PropertySort == parent.DefaultCategorizedPropertySort)
                {
                    writer.AddAttribute("class", "pgToolBarItemSelected");
                }
                else
                {
                    writer.AddAttribute("href", this.Page.ClientScript.GetPostBackClientHyperlink(parent, "Categorized"));
                }
                writer.AddAttribute("title", "Categorized");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.AddAttribute("border", "0");
                writer.AddAttribute("src", Page.ClientScript.GetWebResourceUrl(typeof(PropertyGrid), "SelleZo.Sequence.Design.Web.UI.WebControls.EmbeddedResources.PropertyGrid.Categorized.png"));
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
                writer.RenderEndTag();
                if (parent.PropertySort == PropertyGridSort.Alphabetical)
                {
                    writer.AddAttribute("class", "pgToolBarItemSelected");
                }
                else
                {
                    writer.AddAttribute("href", Page.ClientScript.GetPostBackClientHyperlink(parent, "Alphabetical"));
                }
                writer.AddAttribute("title", "Alphabetical");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.AddAttribute("border", "0");
                writer.AddAttribute("src", Page.ClientScript.GetWebResourceUrl(typeof(PropertyGrid), "SelleZo.Sequence.Design.Web.UI.WebControls.EmbeddedResources.PropertyGrid.Alphabetical.png"));
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            /// <summary>
            /// With refresh, existing child state is cleared. Browsable properties are passed to
            /// FilterProperties, whose handler can change the list, and a row is created per
            /// remaining property. IDs "pe" plus the property name keep rows matching across
            /// postbacks. With refresh, view state is off while the row is added so stale posted
            /// state is not loaded during catch-up, then re-enabled so new state is saved.
            /// RequiresPropertyBinding tells the row to bind from the object.
            /// </summary>
            internal void CreateChildControls(ICustomTypeDescriptor descriptor, bool refresh)
            {
                if (refresh)
                {
                    this.ClearChildState();
                }
                var e = new PropertyGridFilterEventArgs(descriptor.GetProperties().OfType<PropertyDescriptor>().Where(p => p.IsBrowsable).ToList());
                parent.OnFilterProperties(e);
                foreach (PropertyDescriptor propertyDescriptor in e.Properties)
                {
                    var child = new PropertyGridRow(parent, propertyDescriptor);
                    child.ID = "pe" + propertyDescriptor.Name;
                    child.RequiresPropertyBinding = refresh;
                    if (refresh)
                    {
                        child.EnableViewState = false;
                    }
                    this.Controls.Add(child);
                    if (refresh)
                    {
                        child.EnableViewState = true;
                    }
                }
            }
            /// <summary>
            /// Categories keep first-seen row order unless the mode is
            /// AlphabeticalCategorizedAlphabetical. Rows inside a category are sorted by display
            /// name in both Alphabetical variants and kept in row order for plain Categorized. Each
            /// category gets an encoded header row followed by its own nested table.
            /// </summary>
            private void RenderProperties(PropertyGridSort sort, IEnumerable<PropertyGridRow> properties, HtmlTextWriter writer)
            {
                var categories = properties.Select(c => c.Category).Distinct();
                if (sort == PropertyGridSort.AlphabeticalCategorizedAlphabetical)
                {
                    categories = categories.OrderBy(c => c);
                }
                foreach (string category in categories)
                {
                    writer.Write("<tr>");
                    writer.Write("<td class=\"pgCategory\">");
                    writer.WriteEncodedText(category);
                    writer.Write("</td>");
                    writer.Write("</tr>");
                    var categoryProperties = properties.Where(p => p.Category == category);
                    if (sort == PropertyGridSort.CategorizedAlphabetical || sort == PropertyGridSort.AlphabeticalCategorizedAlphabetical)
                    {
                        categoryProperties = categoryProperties.OrderBy(p => p.PropertyDescriptor.DisplayName);
                    }
                    RenderProperties(categoryProperties, writer);
                }
            }
            /// <summary>
            /// Wraps the given rows in a nested table with class pgGroup and the view's style; each
            /// row renders its own markup.
            /// </summary>
            private void RenderProperties(IEnumerable<PropertyGridRow> properties, HtmlTextWriter writer)
            {
                writer.Write("<tr>");
                writer.Write("<td>");
                writer.AddAttribute("border", "0");
                writer.AddAttribute("cellpadding", "0");
                writer.AddAttribute("cellspacing", "0");
                writer.AddAttribute("class", "pgGroup");
                this.ControlStyle.AddAttributesToRender(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                foreach (var property in properties)
                {
                    property.RenderControl(writer);
                }
                writer.RenderEndTag();
                writer.Write("</td>");
                writer.Write("</tr>");
            }
        }
        private class PropertyGridContentTemplateContainer : Control
        {
            internal PropertyGridContentTemplateContainer()
            {
            }
            internal void ClearChildStateInternal()
            {
                ClearChildState();
            }
        }
    }
}
