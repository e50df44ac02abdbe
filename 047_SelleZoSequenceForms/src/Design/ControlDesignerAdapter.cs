/*
 * Connects an ASP.NET control designer to the form designer by storing itself in the control's
 * designer user data. It asks the control designer for a ViewRendering and keeps the resulting
 * design-time HTML; a CustomPaint placeholder, the template-editing UI or the generic container UI
 * can take over that rendering, depending on the view flags. Editable regions named in that HTML
 * are wrapped in DesignerRegionAdapter objects that are cached by key across refreshes. Regions
 * that act as naming containers also get a nested container for their child components. UpdateView
 * always saves region edits before it rebuilds the view. OnComponentChanged regenerates the
 * control's markup and refreshes the view when a change cannot be stored as a plain tag attribute,
 * and the explicit IControlDesignerTag and IControlDesignerView members route markup, flag and
 * view-event calls from the control designer to the form element and to this adapter.
 */
using SelleZo.Sequence.Design;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Subclasses customise property filtering and the smart-tag action lists through the protected
    /// virtual hooks further down; the view and region state in the fields below is private to this
    /// class.
    /// </summary>
    public class ControlDesignerAdapter : HtmlControlDesignerAdapter, IControlDesignerTag, IControlDesignerView
    {
        public const string ElementIdPlaceHolder = "$elementid$";

        public const string RelatedElementIdPlaceHolder = "$relatedelementid$";

        /// <summary>
        /// Multicast delegate behind IControlDesignerView.ViewEvent; within this class it is raised
        /// only by OnTemplateModeChanged.
        /// </summary>
        private ViewEventHandler viewEventHandler;

        /// <summary>
        /// Set by the control designer through IControlDesignerTag.SetDirty; SaveRegions and
        /// OnComponentChanged read it to decide whether to regenerate markup or raise
        /// FormElementChanged.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Nested containers keyed by region container name, created lazily by GetRegionContainer
        /// and disposed by DestroyRegions.
        /// </summary>
        private HybridDictionary regionContainers;

        /// <summary>
        /// Maps each nested container to the placeholder naming-container control that
        /// GetRegionContainerParent adds to the root component's Controls.
        /// </summary>
        private HybridDictionary regionContainerParents;

        /// <summary>
        /// Adapters for editable regions, keyed by region name, template group index (when a
        /// template UI exists) and region index, so an adapter survives refreshes that show the
        /// same region again; stays null until the first non-null rendering.
        /// </summary>
        private Dictionary<string, DesignerRegionAdapter> loadedEditableRegionAdapters;

        /// <summary>
        /// True while SaveRegions pushes region content back, so OnComponentChanged ignores the
        /// change notifications this saving raises instead of persisting and re-rendering in the
        /// middle of it.
        /// </summary>
        private bool inSavingDesignerRegions;

        /// <summary>
        /// True for the duration of an UpdateView pass; SaveRegions reads it to skip resetting
        /// persistence content during a view update unless template editing is off.
        /// </summary>
        private bool inUpdatingView;

        /// <summary>
        /// Set by Destroy and never cleared, so every later UpdateView call returns without
        /// rendering.
        /// </summary>
        private bool shuttingDown;

        private Hashtable designerState;

        /// <summary>
        /// Last rendering from UpdateView; its Regions collection is indexed by the region numbers
        /// found in the design-time HTML.
        /// </summary>
        private ViewRendering viewRendering;

        /// <summary>
        /// Changed only through IControlDesignerView.SetFlags; CustomPaint, TemplateEditing and
        /// DesignTimeHtmlRequiresLoadComplete each change how the view is built.
        /// </summary>
        private ViewFlags viewFlags;

        /// <summary>
        /// Created by Initialize only if the TemplateEditing flag was already set; Destroy drops
        /// it.
        /// </summary>
        private TemplateEditingUI templateEditingUI;

        /// <summary>
        /// Non-null exactly when IsContainerControlDesignerUI is true, because that property's
        /// setter is what creates and disposes it.
        /// </summary>
        private ContainerControlDesignerUI containerControlDesignerUI;

        /// <summary>
        /// Holds the content of the last visible rendering; an invisible rendering leaves the
        /// previous HTML in place, except when building the adapters fails.
        /// </summary>
        private string designTimeHtml;

        /// <summary>
        /// Adapters for the regions present in the current rendering, in HTML order; UpdateView
        /// clears and refills this list on every pass.
        /// </summary>
        private List<DesignerRegionAdapter> displayedRegionAdapters;

        /// <summary>
        /// Nesting counter behind BlockViewUpdates: each true assignment increments it and each
        /// false assignment decrements it.
        /// </summary>
        private int blockViewUpdatesCount;

        /// <summary>
        /// Registers this adapter under the key SQ_ControlDesignerAdapter in the control's designer
        /// user data, which is how the static lookups below find it; a control without a user data
        /// dictionary gets no registration.
        /// </summary>
        public ControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
            IDictionary userData = ((IControlDesignerAccessor)control).UserData;
            if (userData != null)
            {
                userData["SQ_ControlDesignerAdapter"] = this;
            }
        }

        /// <summary>
        /// Returns null when the control has no user data dictionary, so it can be used to test
        /// whether a control is managed by this designer.
        /// </summary>
        public static ControlDesignerAdapter GetControlDesignerAdapter(Control control)
        {
            ControlDesignerAdapter result = null;
            IDictionary userData = ((IControlDesignerAccessor)control).UserData;
            if (userData != null)
            {
                result = (ControlDesignerAdapter)userData["SQ_ControlDesignerAdapter"];
            }
            return result;
        }

        /// <summary>
        /// The adapter of a property grid's instance (the data model designer's web UI type editors): the instance is
        /// the designed control.
        /// </summary>
        public static ControlDesignerAdapter GetControlDesignerAdapter(object instance)
        {
            // The cast throws InvalidCastException when the instance is not a Control.
            return GetControlDesignerAdapter((Control)instance);
        }

        /// <summary>
        /// Counted rather than a plain boolean so nested blockers compose. Example: the count goes
        /// from 0 to 1 to 2 after two true assignments, and one false assignment brings it back to
        /// 1, which still blocks UpdateView.
        /// </summary>
        internal bool BlockViewUpdates
        {
            get
            {
                return this.blockViewUpdatesCount > 0;
            }
            set
            {
                if (value)
                {
                    this.blockViewUpdatesCount++;
                    return;
                }
                this.blockViewUpdatesCount--;
            }
        }

        /// <summary>
        /// Created on first access; because Destroy sets the field to null, the next access after
        /// destruction returns a new, empty table.
        /// </summary>
        internal IDictionary DesignerState
        {
            get
            {
                if (this.designerState == null)
                {
                    this.designerState = new Hashtable();
                }
                return this.designerState;
            }
        }

        internal ViewRendering ViewRendering
        {
            get
            {
                return this.viewRendering;
            }
        }

        internal ViewFlags ViewFlags
        {
            get
            {
                return this.viewFlags;
            }
        }

        /// <summary>
        /// False when there is no template UI at all, so callers need no null check.
        /// </summary>
        internal bool InTemplateMode
        {
            get
            {
                return this.templateEditingUI != null && this.templateEditingUI.InTemplateMode;
            }
        }

        internal TemplateEditingUI TemplateEditingUI
        {
            get
            {
                return this.templateEditingUI;
            }
        }

        /// <summary>
        /// When true, Initialize removes the control's runtime child controls before the first
        /// rendering.
        /// </summary>
        internal virtual bool IsContainerControl
        {
            get
            {
                return ControlDesigner is System.Web.UI.Design.ContainerControlDesigner;
            }
        }

        /// <summary>
        /// Assigning the current value does nothing, so the UI is never created twice; assigning
        /// false disposes the existing UI and drops it.
        /// </summary>
        internal bool IsContainerControlDesignerUI
        {
            get
            {
                return this.containerControlDesignerUI != null;
            }
            set
            {
                if (value != this.IsContainerControlDesignerUI)
                {
                    if (value)
                    {
                        this.containerControlDesignerUI = new ContainerControlDesignerUI(this);
                        return;
                    }
                    if (this.containerControlDesignerUI != null)
                    {
                        this.containerControlDesignerUI.Dispose();
                        this.containerControlDesignerUI = null;
                    }
                }
            }
        }

        /// <summary>
        /// Controls that are not WebControls report a zero-pixel width.
        /// </summary>
        internal Unit DefaultWidthForTemplateView
        {
            get
            {
                if (Control is WebControl)
                {
                    return ((WebControl)Control).Width;
                }
                return new Unit(0);
            }
        }

        internal override string DesignTimeHtml
        {
            get
            {
                return this.designTimeHtml;
            }
        }

        internal override bool AllowResize
        {
            get
            {
                return ControlDesigner.AllowResize;
            }
        }

        internal override bool AllowMove
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True if the control designer requests it, if the flag was set through SetFlags, or
        /// whenever the container designer UI is active; UpdateView then defers rendering while the
        /// root designer is still loading.
        /// </summary>
        internal bool DesignTimeHtmlRequiresLoadComplete
        {
            get
            {
                System.Web.UI.Design.ControlDesigner controlDesigner = ControlDesigner;
                return (controlDesigner != null && controlDesigner.DesignTimeHtmlRequiresLoadComplete) || (this.viewFlags & ViewFlags.DesignTimeHtmlRequiresLoadComplete) != 0 || IsContainerControlDesignerUI;
            }
        }

        /// <summary>
        /// Returns a read-only wrapper over the live list, so a later UpdateView changes what
        /// callers see; when no regions have been displayed, a new empty list is returned.
        /// </summary>
        internal ReadOnlyCollection<DesignerRegionAdapter> DisplayedRegionAdapters
        {
            get
            {
                if (this.displayedRegionAdapters != null)
                {
                    return this.displayedRegionAdapters.AsReadOnly();
                }
                return new List<DesignerRegionAdapter>().AsReadOnly();
            }
        }

        /// <summary>
        /// True once any UpdateView got a non-null rendering, even one with no editable regions;
        /// DestroyRegions empties the dictionary but does not null it, so this stays true
        /// afterwards.
        /// </summary>
        internal bool HasRegionAdapters
        {
            get
            {
                return this.loadedEditableRegionAdapters != null;
            }
        }

        /// <summary>
        /// Returns a snapshot copy of the cached adapters, which later refreshes do not affect.
        /// </summary>
        internal ReadOnlyCollection<DesignerRegionAdapter> RegionAdapters
        {
            get
            {
                if (this.HasRegionAdapters)
                {
                    return new List<DesignerRegionAdapter>(this.loadedEditableRegionAdapters.Values).AsReadOnly();
                }
                return new List<DesignerRegionAdapter>().AsReadOnly();
            }
        }

        internal IContainer Container
        {
            get
            {
                // The root designer resolves the container from the region this control sits in.
                return RootDesigner.GetContainerFromRegion(ParentRegionAdapter);
            }
        }

        /// <summary>
        /// Template editing always offers an action list. Otherwise the getter walks the filtered
        /// lists from ActionLists and stops at the first one with at least one sorted item, and
        /// each call rebuilds those lists.
        /// </summary>
        protected internal override bool HasActionList
        {
            get
            {
                if (TemplateEditingUI != null)
                {
                    return true;
                }
                using (IEnumerator<DesignerActionListWrapper> enumerator = ActionLists.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.GetSortedActionItems().Count > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Starts from an empty collection, so a missing DesignerActionService yields an empty
        /// list. The hooks run in a fixed order: pre-filter on the raw collection, FilterActionList
        /// for each list, then post-filter on the wrapped result.
        /// </summary>
        protected internal override IList<DesignerActionListWrapper> ActionLists
        {
            get
            {
                DesignerActionListCollection designerActionListCollection = new DesignerActionListCollection();
                DesignerActionService designerActionService = (DesignerActionService)GetService(typeof(DesignerActionService));
                if (designerActionService != null)
                {
                    designerActionListCollection = designerActionService.GetComponentActions(Control);
                }
                PreFilterActionLists(designerActionListCollection);
                List<DesignerActionListWrapper> list = new List<DesignerActionListWrapper>();
                foreach (DesignerActionList actionList in designerActionListCollection)
                {
                    list.Add(FilterActionList(actionList));
                }
                PostFilterActionLists(list);
                return list;
            }
        }

        /// <summary>
        /// Order matters: the template UI and the container UI decision must exist before the first
        /// UpdateView, because rendering chooses its source from them.
        /// </summary>
        internal override void Initialize(FormDocumentDesigner rootDesigner)
        {
            base.Initialize(rootDesigner);
            // Only a TemplateEditing flag set before this call creates the template UI; setting
            // the flag later does not create it here.
            if ((viewFlags & ViewFlags.TemplateEditing) != 0)
            {
                templateEditingUI = new TemplateEditingUI(this);
            }
            // Controls whose designer is a ContainerControlDesigner have their runtime child
            // controls removed.
            if (IsContainerControl)
            {
                Control.Controls.Clear();
            }
            else if (!ControlDesigner.ReadOnly)
            {
                object[] customAttributes = ControlType.GetCustomAttributes(typeof(ParseChildrenAttribute), true);
                if (customAttributes != null && customAttributes.Length == 1)
                {
                    ParseChildrenAttribute parseChildrenAttribute = (ParseChildrenAttribute)customAttributes[0];
                    if (parseChildrenAttribute != null && !parseChildrenAttribute.ChildrenAsProperties)
                    {
                        IsContainerControlDesignerUI = true;
                    }
                }
            }
            UpdateView();
        }

        /// <summary>
        /// Rebuilds the design-time view. Pending region edits are saved first so they are not lost
        /// when the adapters are cleared. The rendering source is then chosen in this priority: a
        /// CustomPaint placeholder, template mode, the container UI, and finally the control
        /// designer's own rendering.
        /// </summary>
        internal void UpdateView()
        {
            if (BlockViewUpdates || shuttingDown)
            {
                return;
            }
            // With no root designer nothing happens. During loading, rendering is skipped only
            // when the HTML needs load completion; otherwise it goes ahead.
            if (RootDesigner != null && (!RootDesigner.IsLoading || !DesignTimeHtmlRequiresLoadComplete))
            {
                inUpdatingView = true;
                // Blocking here makes any UpdateView reached re-entrantly, from region saving or
                // from rendering, return at once; the finally block releases the block and the
                // flag.
                BlockViewUpdates = true;
                try
                {
                    SaveRegions();
                    // A template UI that is not in template mode discards the adapters and nested
                    // containers left over from template editing.
                    if (templateEditingUI != null && !templateEditingUI.InTemplateMode)
                    {
                        DestroyRegions();
                    }
                    if (displayedRegionAdapters != null)
                    {
                        displayedRegionAdapters.Clear();
                    }
                    System.Web.UI.Design.ControlDesigner controlDesigner = ControlDesigner;
                    if ((viewFlags & ViewFlags.CustomPaint) != 0)
                    {
                        string content = CreatePlaceHolderDesignTimeHtml(null);
                        viewRendering = new ViewRendering(content, new DesignerRegionCollection());
                    }
                    else if (InTemplateMode)
                    {
                        viewRendering = templateEditingUI.GetViewRendering();
                    }
                    else if (IsContainerControlDesignerUI)
                    {
                        viewRendering = containerControlDesignerUI.GetViewRendering();
                    }
                    else
                    {
                        viewRendering = controlDesigner.GetViewRendering();
                    }
                    if (viewRendering != null)
                    {
                        try
                        {
                            if (viewRendering.Visible)
                            {
                                designTimeHtml = viewRendering.Content;
                            }
                            if (loadedEditableRegionAdapters == null)
                            {
                                loadedEditableRegionAdapters = new Dictionary<string, DesignerRegionAdapter>();
                            }
                            DesignerRegionCollection regions = viewRendering.Regions;
                            if (regions.Count > 0)
                            {
                                if (displayedRegionAdapters == null)
                                {
                                    displayedRegionAdapters = new List<DesignerRegionAdapter>();
                                }
                                if (!InTemplateMode)
                                {
                                    for (int j = 0; j < regions.Count; j++)
                                    {
                                        // Outside template mode each region's container name is
                                        // its name plus its index; for example, region Item at
                                        // index 2 gets ContainerName Item2, which
                                        // GetRegionContainer then uses as its cache key.
                                        regions[j].Properties["ContainerName"] = regions[j].Name + j.ToString(CultureInfo.InvariantCulture);
                                    }
                                }
                                // Only regions whose index appears in the HTML's designer-region
                                // attributes get adapters, in the order returned, and non-editable
                                // regions among them are skipped.
                                var designerRegionsFromHtml = FormElement.GetDesignerRegionsFromHtml(designTimeHtml, DesignerRegion.DesignerRegionAttributeName);
                                foreach (int regionIndex in designerRegionsFromHtml)
                                {
                                    DesignerRegion designerRegion = regions[regionIndex];
                                    if (designerRegion is EditableDesignerRegion)
                                    {
                                        string keyPrefix = designerRegion.Name;
                                        // With a template UI the key includes the template group
                                        // index; for example, name Template, group 1 and index 0
                                        // give the key Template1,0, so regions of different
                                        // template groups do not share an adapter.
                                        if (templateEditingUI != null)
                                        {
                                            keyPrefix = keyPrefix + templateEditingUI.TemplateGroupIndex + ",";
                                        }
                                        string key = keyPrefix + regionIndex;
                                        DesignerRegionAdapter designerRegionAdapter;
                                        // An existing adapter is reused, so a region keeps its
                                        // adapter across refreshes until DestroyRegions clears the
                                        // cache.
                                        if (!loadedEditableRegionAdapters.TryGetValue(key, out designerRegionAdapter))
                                        {
                                            designerRegionAdapter = new DesignerRegionAdapter(designerRegion, regionIndex, this);
                                            designerRegionAdapter.Initialize();
                                            loadedEditableRegionAdapters.Add(key, designerRegionAdapter);
                                        }
                                        displayedRegionAdapters.Add(designerRegionAdapter);
                                    }
                                }
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            // If building the adapters fails, the raw content becomes the
                            // design-time HTML even when the rendering is invisible, and adapters
                            // added before the failure stay in the lists.
                            designTimeHtml = viewRendering.Content;
                            return;
                        }
                    }
                }
                catch (COMException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    BlockViewUpdates = false;
                    inUpdatingView = false;
                }
            }
        }

        /// <summary>
        /// Writes region edits into the control first, then replaces the form element's inner
        /// markup with the control designer's persistence content.
        /// </summary>
        internal void PersistControl()
        {
            if (loadedEditableRegionAdapters != null && loadedEditableRegionAdapters.Count > 0)
            {
                SaveRegions();
            }
            ResetPersistenceContent();
        }

        /// <summary>
        /// Marks shutdown first so that UpdateView cannot run while the regions are torn down;
        /// turning the container UI off also disposes it.
        /// </summary>
        internal override void Destroy()
        {
            shuttingDown = true;
            designerState = null;
            templateEditingUI = null;
            IsContainerControlDesignerUI = false;
            try
            {
                DestroyRegions();
                base.Destroy();
            }
            catch
            {
                throw;
            }
            viewRendering = null;
            regionContainers = null;
            viewEventHandler = null;
            viewFlags = 0;
            isDirty = false;
        }

        /// <summary>
        /// Raises a TemplateModeChanged view event to ViewEvent subscribers; with no subscribers
        /// this does nothing.
        /// </summary>
        internal void OnTemplateModeChanged(TemplateGroup newTemplateGroup)
        {
            if (viewEventHandler != null)
            {
                ViewEventArgs e = new ViewEventArgs(ViewEvent.TemplateModeChanged, null, new TemplateModeChangedEventArgs(newTemplateGroup));
                viewEventHandler(this, e);
            }
        }

        /// <summary>
        /// Only regions that pass RegionIsNamingContainer get a nested container, and all others
        /// return null. The name comes from a template region's ContainerName, otherwise from the
        /// ContainerName property set in UpdateView, otherwise from the region name. The same name
        /// returns the same cached container until DestroyRegions disposes it.
        /// </summary>
        internal IContainer GetRegionContainer(DesignerRegionAdapter regionAdapter)
        {
            IContainer result = null;
            DesignerRegion region = regionAdapter.Region;
            if (RegionIsNamingContainer(region))
            {
                string text;
                if (region is TemplateEditingUI.TemplateRegion)
                {
                    text = ((TemplateEditingUI.TemplateRegion)region).ContainerName;
                }
                else
                {
                    text = (region.Properties["ContainerName"] as string);
                    if (string.IsNullOrEmpty(text))
                    {
                        text = region.Name;
                    }
                }
                // An empty name yields null, so such a region gets no nested container.
                if (string.IsNullOrEmpty(text))
                {
                    return result;
                }
                if (regionContainers == null)
                {
                    regionContainers = new HybridDictionary();
                }
                else
                {
                    result = regionContainers[text] as INestedContainer;
                }
                if (result == null)
                {
                    // A null container from the design surface is not cached, so the next call
                    // tries again.
                    result = DesignSurface.CreateNestedContainer(Control, text);
                    if (result != null)
                    {
                        regionContainers[text] = result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Appends the components of every nested container and then, depth first, those of each
        /// nested control that has its own adapter, so one call gathers the whole subtree; each
        /// component must be a Control or the cast throws.
        /// </summary>
        internal void GetAllComponents(ArrayList arrayList)
        {
            if (regionContainers != null && regionContainers.Values != null)
            {
                IEnumerator enumerator = regionContainers.Values.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IContainer container = enumerator.Current as IContainer;
                    if (container != null)
                    {
                        ComponentCollection components = container.Components;
                        arrayList.AddRange(components);
                        foreach (object component in components)
                        {
                            ControlDesignerAdapter controlDesignerAdapter = GetControlDesignerAdapter((Control)component);
                            if (controlDesignerAdapter != null)
                            {
                                controlDesignerAdapter.GetAllComponents(arrayList);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over the currently displayed regions; returns null if that index is not
        /// displayed.
        /// </summary>
        internal DesignerRegionAdapter GetRegion(int regionIndex)
        {
            foreach (DesignerRegionAdapter designerRegionAdapter in DisplayedRegionAdapters)
            {
                if (designerRegionAdapter.RegionIndex == regionIndex)
                {
                    return designerRegionAdapter;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates one placeholder naming-container control per nested container on the first
        /// request, adds it to the root component's controls, and returns that same control on
        /// later calls; a null container returns null.
        /// </summary>
        internal Control GetRegionContainerParent(IContainer container)
        {
            Control control = null;
            if (container != null)
            {
                if (regionContainerParents == null)
                {
                    regionContainerParents = new HybridDictionary();
                }
                else
                {
                    control = (regionContainerParents[container] as Control);
                }
                if (control == null)
                {
                    control = new ControlDesignerAdapter.RegionContainerParent();
                    regionContainerParents[container] = control;
                    (DesignerHost.RootComponent as Control).Controls.Add(control);
                }
            }
            return control;
        }

        /// <summary>
        /// A negative width or height leaves that dimension unchanged, zero clears it to
        /// Unit.Empty, and any other value becomes a pixel unit. Example: (120, -1) sets Width to
        /// 120px and leaves Height alone, while (0, 50) clears Width and sets Height to 50px.
        /// </summary>
        internal override void ResizeElement(int width, int height)
        {
            if (AllowResize)
            {
                WebControl webControl = Control as WebControl;
                if (webControl != null)
                {
                    if (width >= 0 || height >= 0)
                    {
                        if (width >= 0 && height >= 0)
                        {
                            // When both dimensions change, they are set inside one ControlResize
                            // designer transaction so they form a single change; the
                            // single-dimension branches below set the property directly.
                            using (DesignerTransaction designerTransaction = DesignerHost.CreateTransaction("ControlResize"))
                            {
                                PropertyDescriptor widthProperty = TypeDescriptor.GetProperties(webControl)["Width"];
                                PropertyDescriptor heightProperty = TypeDescriptor.GetProperties(webControl)["Height"];
                                widthProperty.SetValue(webControl, (width == 0) ? Unit.Empty : Unit.Pixel(width));
                                heightProperty.SetValue(webControl, (height == 0) ? Unit.Empty : Unit.Pixel(height));
                                designerTransaction.Commit();
                                return;
                            }
                        }
                        if (width >= 0)
                        {
                            TypeDescriptor.GetProperties(webControl)["Width"].SetValue(webControl, (width == 0) ? Unit.Empty : Unit.Pixel(width));
                            return;
                        }
                        if (height >= 0)
                        {
                            TypeDescriptor.GetProperties(webControl)["Height"].SetValue(webControl, (height == 0) ? Unit.Empty : Unit.Pixel(height));
                        }
                    }
                }
            }
        }

        internal void FilterPropertiesInternal(IDictionary properties)
        {
            // Gives other designer classes access to the protected property-filtering hook.
            FilterProperties(properties);
        }

        internal bool RegionIsNamingContainer(DesignerRegion region)
        {
            // Requires a naming-container control and a templated editable region whose template
            // is not single-instance.
            return Control is INamingContainer && (region is TemplatedEditableDesignerRegion) && !((TemplatedEditableDesignerRegion)region).IsSingleInstanceTemplate;
        }

        protected virtual void FilterProperties(IDictionary properties)
        {
            FilterBasicProperties(properties);
        }

        /// <summary>
        /// By default only the ID property is marked as basic; overrides can call HideProperty or
        /// MarkAsBasicUIProperty for more.
        /// </summary>
        protected virtual void FilterBasicProperties(IDictionary properties)
        {
            MarkAsBasicUIProperty("ID", properties);
        }

        protected void HideProperty(string propertyName, IDictionary properties)
        {
            ControlDesignerHelper.HideProperty(propertyName, properties);
        }

        protected void MarkAsBasicUIProperty(string propertyName, IDictionary properties)
        {
            ControlDesignerHelper.MarkAsBasicProperty(propertyName, properties);
        }

        protected void MarkAsBasicUIProperty(string propertyName, string displayName, IDictionary properties)
        {
            ControlDesignerHelper.MarkAsBasicProperty(propertyName, displayName, properties);
        }

        protected virtual void PreFilterActionLists(DesignerActionListCollection actionLists)
        {
        }

        protected virtual DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            return new DesignerActionListWrapper(actionList);
        }

        protected virtual void PostFilterActionLists(IList<DesignerActionListWrapper> actionLists)
        {
        }

        protected internal virtual void OnComponentChanging(object sender, ComponentChangingEventArgs ce)
        {
            ControlDesigner.OnComponentChanging(sender, ce);
        }

        /// <summary>
        /// Ignored while SaveRegions is writing region content. The dirty flag is sampled before
        /// and after the control designer handles the change, so dirtiness that was already pending
        /// or was set during that call raises FormElementChanged.
        /// </summary>
        protected internal virtual void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            if (!inSavingDesignerRegions)
            {
                bool markupDirty = isDirty;
                ControlDesigner.OnComponentChanged(sender, ce);
                markupDirty = (markupDirty || isDirty);
                PropertyDescriptor propertyDescriptor = ce.Member as PropertyDescriptor;
                bool regenerateMarkup = false;
                // A change with no property descriptor, a read-only property, or a property whose
                // PersistenceMode is not Attribute makes the whole control markup be regenerated
                // and the view rebuilt; a property with no PersistenceMode attribute does not.
                if (propertyDescriptor == null || propertyDescriptor.IsReadOnly)
                {
                    regenerateMarkup = true;
                }
                else
                {
                    PersistenceModeAttribute persistenceModeAttribute = propertyDescriptor.Attributes[typeof(PersistenceModeAttribute)] as PersistenceModeAttribute;
                    if (persistenceModeAttribute != null && persistenceModeAttribute.Mode != PersistenceMode.Attribute)
                    {
                        regenerateMarkup = true;
                    }
                }
                if (regenerateMarkup)
                {
                    PersistControl();
                    UpdateView();
                }
                if (markupDirty)
                {
                    // Without a changed member, the event carries no property name or values.
                    if (ce != null && ce.Member != null)
                    {
                        OnFormElementChanged(new FormElementChangedEventArgs(FormElement, ce.Member.Name, ce.OldValue, ce.NewValue));
                        return;
                    }
                    OnFormElementChanged(new FormElementChangedEventArgs(FormElement, null, null, null));
                }
            }
        }

        bool IControlDesignerTag.IsDirty
        {
            get
            {
                return isDirty;
            }
        }

        /// <summary>
        /// The tag members read and write the form element directly; RemoveAttribute works by
        /// setting the attribute to null.
        /// </summary>
        string IControlDesignerTag.GetContent()
        {
            return FormElement.GetInnerContent();
        }

        void IControlDesignerTag.SetContent(string content)
        {
            FormElement.SetInnerContent(content);
        }

        string IControlDesignerTag.GetOuterContent()
        {
            return FormElement.Content;
        }

        string IControlDesignerTag.GetAttribute(string name)
        {
            return FormElement.GetAttribute(name);
        }

        void IControlDesignerTag.SetAttribute(string name, string value)
        {
            FormElement.SetAttribute(name, value);
        }

        void IControlDesignerTag.RemoveAttribute(string name)
        {
            FormElement.SetAttribute(name, null);
        }

        /// <summary>
        /// This flag is the one that OnComponentChanged and SaveRegions read; apart from this
        /// setter, only Destroy resets it.
        /// </summary>
        void IControlDesignerTag.SetDirty(bool dirty)
        {
            isDirty = dirty;
        }

        /// <summary>
        /// Walks up through the parent region adapters to the nearest enclosing control that is a
        /// naming container and returns that control's designer; a control at the top level gets
        /// null.
        /// </summary>
        IDesigner IControlDesignerView.NamingContainerDesigner
        {
            get
            {
                DesignerRegionAdapter designerRegionAdapter = ParentRegionAdapter;
                while (designerRegionAdapter != null)
                {
                    ControlDesignerAdapter parentDesignerAdapter = designerRegionAdapter.ParentDesignerAdapter;
                    if (parentDesignerAdapter.Control is INamingContainer)
                    {
                        return parentDesignerAdapter.ControlDesigner;
                    }
                    designerRegionAdapter = parentDesignerAdapter.ParentRegionAdapter;
                }
                return null;
            }
        }

        bool IControlDesignerView.SupportsRegions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Null for a control that does not sit inside a region.
        /// </summary>
        DesignerRegion IControlDesignerView.ContainingRegion
        {
            get
            {
                if (ParentRegionAdapter != null)
                {
                    return ParentRegionAdapter.Region;
                }
                return null;
            }
        }

        /// <summary>
        /// Both accessors update the single delegate field that OnTemplateModeChanged invokes.
        /// </summary>
        event ViewEventHandler IControlDesignerView.ViewEvent
        {
            add
            {
                viewEventHandler = (ViewEventHandler)Delegate.Combine(viewEventHandler, value);
            }
            remove
            {
                viewEventHandler = (ViewEventHandler)Delegate.Remove(viewEventHandler, value);
            }
        }

        void IControlDesignerView.Update()
        {
            // Goes through UpdateView, so the update blocking and the shutdown check apply to
            // requests from the control designer too.
            UpdateView();
        }

        void IControlDesignerView.SetFlags(ViewFlags viewFlags, bool setFlag)
        {
            SetFlags(viewFlags, setFlag);
        }

        void IControlDesignerView.SetRegionContent(EditableDesignerRegion region, string content)
        {
        }

        void IControlDesignerView.Invalidate(System.Drawing.Rectangle rectangle)
        {
        }

        System.Drawing.Rectangle IControlDesignerView.GetBounds(DesignerRegion region)
        {
            return System.Drawing.Rectangle.Empty;
        }

        /// <summary>
        /// Sets or clears only the given bits and does not re-render. Example: setting CustomPaint
        /// and then TemplateEditing leaves both set, and clearing CustomPaint afterwards keeps
        /// TemplateEditing.
        /// </summary>
        private void SetFlags(ViewFlags viewFlags, bool setFlag)
        {
            if (setFlag)
            {
                this.viewFlags |= viewFlags;
                return;
            }
            this.viewFlags &= ~viewFlags;
        }

        /// <summary>
        /// Asks each cached adapter to save its content back into the control, with
        /// inSavingDesignerRegions raised so that the change notifications this causes are ignored.
        /// </summary>
        private void SaveRegions()
        {
            if (loadedEditableRegionAdapters != null && loadedEditableRegionAdapters.Count > 0)
            {
                try
                {
                    inSavingDesignerRegions = true;
                    foreach (DesignerRegionAdapter designerRegionAdapter in loadedEditableRegionAdapters.Values)
                    {
                        designerRegionAdapter.Save();
                    }
                }
                finally
                {
                    inSavingDesignerRegions = false;
                }
                // Markup is regenerated only when the control designer marked itself dirty, and
                // then outside a view update, or during one only while a template UI exists and is
                // not in template mode.
                if (isDirty && (!inUpdatingView || (templateEditingUI != null && !templateEditingUI.InTemplateMode)))
                {
                    ResetPersistenceContent();
                }
            }
        }

        /// <summary>
        /// Replaces the form element's inner content with the control designer's persistence
        /// content; a null result leaves the existing markup unchanged.
        /// </summary>
        private void ResetPersistenceContent()
        {
            if (ControlDesigner != null)
            {
                string persistenceContent = ControlDesigner.GetPersistenceContent();
                if (persistenceContent != null)
                {
                    ((IControlDesignerTag)this).SetContent(persistenceContent);
                }
            }
        }

        /// <summary>
        /// Destroys every cached adapter, disposes the nested containers and removes the
        /// placeholder parents from the designer host's container. The dictionaries are cleared
        /// rather than nulled, so they can be refilled by the next UpdateView.
        /// </summary>
        private void DestroyRegions()
        {
            if (loadedEditableRegionAdapters != null)
            {
                foreach (DesignerRegionAdapter designerRegionAdapter in loadedEditableRegionAdapters.Values)
                {
                    designerRegionAdapter.Destroy();
                }
                loadedEditableRegionAdapters.Clear();
            }
            if (displayedRegionAdapters != null)
            {
                displayedRegionAdapters.Clear();
            }
            if (regionContainers != null)
            {
                foreach (object container in regionContainers.Values)
                {
                    ((INestedContainer)container).Dispose();
                }
                regionContainers.Clear();
            }
            if (regionContainerParents != null)
            {
                foreach (Control comp in regionContainerParents.Values)
                {
                    DesignerHost.Container.Remove(comp);
                }
                regionContainerParents.Clear();
            }
        }

        /// <summary>
        /// An empty control marked INamingContainer, used by GetRegionContainerParent as the naming
        /// parent for a nested container's components.
        /// </summary>
        private class RegionContainerParent : Control, INamingContainer
        {
        }
    }
}
