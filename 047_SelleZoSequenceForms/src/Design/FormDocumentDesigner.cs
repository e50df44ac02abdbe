/*
 * Hosts a form document in a design surface as its root designer. Loading walks the document's
 * elements, parses each control element into a live Control, wraps it in an element designer,
 * registers the control in a container and records the designer under a generated designer id.
 * Later edits all run through the same path: toolbox drops, generated UI, added controls, moves
 * and removals change the document's markup, load any new fragment, and raise events on the
 * document change service. A few instance flags carry context between these steps, namely a
 * pending control, automatic ID generation and move state. Initialize must run before any Load,
 * because it creates the id generator, the designer map, the factory and the services.
 */
namespace SelleZo.Sequence.Forms.Design
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing.Design;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Windows.Forms.Design;
    using SelleZo.Sequence.Design.Web.UI.Design;
    using SelleZo.Sequence.Design.Web.UI.Shell;
    using SelleZo.Sequence.Forms.ComponentModel;
    using SelleZo.Sequence.Forms.Design.Services;
    using SelleZo.Sequence.Forms.Design.UIGeneration;
    using SelleZo.Sequence.Forms.Design.Utility;
    using ToolboxService = SelleZo.Sequence.Design.Web.UI.Shell.ToolboxService;

    /// <summary>
    /// Besides the public root designer contract, it implements an internal interface through which
    /// documents call back when elements are removed or directives change.
    /// </summary>
    public class FormDocumentDesigner : WebFormsRootDesigner, IRootDesigner, IFormDocumentDesigner, IFormDocumentDesignerInternal
    {
        ISite site;
        /// <summary>
        /// Issues the designer id stored on each loaded element. It is reset at the start of every
        /// Load, so ids restart from the generator's initial value.
        /// </summary>
        DesignTimeIdGenerator idGenerator;
        ReferenceManager referenceManager;
        IDesignerHost designerHost;
        DesignSurface designSurface;
        IFormDocument document;
        IFormDocumentChangeService changeService;
        IDataControlExtenderService extenderService;
        /// <summary>
        /// Maps designer ids to element designers. LoadFragment adds entries and
        /// OnFormElementRemoved removes them. Every id-based internal operation resolves elements
        /// through this map.
        /// </summary>
        Dictionary<string, IFormElementDesigner> idToElementDesignerMap;
        FormElementDesignerFactory elementDesignerFactory;
        /// <summary>
        /// Built in Initialize only when environment settings are available, so it stays null
        /// otherwise. Dispose checks for null before disposing each extension.
        /// </summary>
        IList<IFormDocumentDesignerExtension> formDocumentDesignerExtensions;
        /// <summary>
        /// One-shot handoff from AddControlToDocument to LoadFragment. The next control or binding
        /// element that is loaded takes this live instance instead of parsing markup, and then the
        /// field is cleared.
        /// </summary>
        private Control controlToAdd;
        /// <summary>
        /// True only while InvokeToolboxItem adds its HTML. It lets CreateFormElementDesigner
        /// generate an ID for controls whose markup has none.
        /// </summary>
        private bool autoGenerateControlID;
        /// <summary>
        /// True for the duration of a MoveElement. It suppresses add and remove events and enables
        /// ID collision renaming in CreateFormElementDesigner.
        /// </summary>
        private bool inFormElementsMoving;
        /// <summary>
        /// Set during a move that crosses containers. Added content is then reloaded and the old
        /// designers are destroyed, as for a normal add and remove.
        /// </summary>
        private bool movingThroughContainers;

        /// <summary>
        /// True only while Load builds the root document. AddControlToDocument throws during that
        /// time and RemoveControlFromDocument does nothing.
        /// </summary>
        private bool isLoading = false;

        public FormDocumentDesigner()
        {

        }

        #region Public Members

        public override string DocumentUrl
        {
            get
            {
                // Before Load assigns a document there is no URL to report, so null is returned.
                if (document != null)
                {
                    return document.DocumentUrl;
                }

                return null;
            }
        }

        public override bool IsDesignerViewLocked
        {
            get { return false; }
        }

        public override bool IsLoading
        {
            get { return isLoading; }
        }

        public override WebFormsReferenceManager ReferenceManager
        {
            get { return referenceManager; }
        }

        ViewTechnology[] IRootDesigner.SupportedTechnologies
        {
            // A new single-item array is returned on each call, and only the default view
            // technology is offered.
            get { return new ViewTechnology[] { ViewTechnology.Default }; }
        }

        #endregion

        #region Internal Members

        internal IDesignerHost DesignerHost
        {
            get { return designerHost; }
        }

        internal DesignSurface DesignSurface
        {
            get
            {
                return designSurface;
            }
        }

        internal IFormDocument Document
        {
            get { return document; }
        }

        /// <summary>
        /// When a subclass returns true here, Initialize does not subscribe to component change
        /// events, so edits are not forwarded to control adapters.
        /// </summary>
        internal virtual bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Raised once per loaded fragment, including the root document at Load and every fragment
        /// added later. It fires after all elements of the fragment have designers.
        /// </summary>
        internal event FormDocumentFragmentLoadedEventHandler FragmentLoaded;

        #endregion

        #region Overrides

        /// <summary>
        /// The host and design surface come from the component's site. The rest of the method uses
        /// designerHost directly, so the component is expected to be sited. InitializeComponent
        /// runs after base initialization so the user control is placed on a design-time page
        /// before any document is loaded.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            this.site = component.Site;

            if (this.site != null)
            {
                designerHost = (IDesignerHost)this.site.GetService(typeof(IDesignerHost));
                designSurface = (DesignSurface)this.site.GetService(typeof(DesignSurface));
            }

            base.Initialize(component);
            InitializeComponent();

            idGenerator = new DesignTimeIdGenerator();
            idToElementDesignerMap = new Dictionary<string, IFormElementDesigner>();

            // Register our own IResourceUrlGenerator.
            designerHost.AddService(typeof(IResourceUrlGenerator), new ResourceUrlGenerator());

            // The reference manager registered by the host is cast to the concrete
            // ReferenceManager type. Its register directives are later prepended to every parsed
            // control.
            referenceManager = (ReferenceManager)designerHost.GetService<WebFormsReferenceManager>();

            elementDesignerFactory = new FormElementDesignerFactory(designerHost);

            #region Services Initialization

            designerHost.AddService(typeof(IPropertyValueUIService), new PropertyValueUIService());

            // The UI service is the only one added conditionally. The other services here are
            // added unconditionally.
            if (designerHost.GetService<IUIService>() == null)
            {
                designerHost.AddService(typeof(IUIService), new UIService());
            }

            designerHost.AddService(typeof(IComponentDesignerStateService), new ComponentDesignerStateService());

            // register our own INameCreationService
            designerHost.AddService(typeof(INameCreationService), new NameCreationService());

            // The same change service instance is kept in a field, because every add, move, remove
            // and rename notification in this class is raised through it.
            changeService = new FormDocumentChangeService();
            designerHost.AddService(typeof(IFormDocumentChangeService), changeService);
            IComponentChangeService componentChangedService = designerHost.GetService<IComponentChangeService>();
            // These handlers forward change notifications to the control's designer adapter, if it
            // has one.
            if (componentChangedService != null && !IsReadOnly)
            {
                componentChangedService.ComponentChanging += OnComponentChanging;
                componentChangedService.ComponentChanged += OnComponentChanged;
            }

            // need to remove the old ITypeDescriptorFilterService
            // before we add ours, which wraps it
            ITypeDescriptorFilterService typeDescriptorFilterService = designerHost.GetService<ITypeDescriptorFilterService>();
            // The previous filter service, which may be null, is passed into the new wrapper so it
            // can delegate to it after being replaced.
            if (typeDescriptorFilterService != null)
            {
                designerHost.RemoveService(typeof(ITypeDescriptorFilterService));
            }
            designerHost.AddService(typeof(ITypeDescriptorFilterService), new TypeDescriptorFilterService(typeDescriptorFilterService));

            extenderService = new DataControlExtenderService(designerHost);
            designerHost.AddService(typeof(IDataControlExtenderService), extenderService);

            designerHost.AddService(typeof(IControlDesignerActionService), new ControlDesignerActionService());
            
            #endregion Services Initialization

            // Each factory receives this designer. Factories that return null contribute no
            // extension.
            IFormDesignerEnvironmentSettings settings = designerHost.GetService<IFormDesignerEnvironmentSettings>();
            if (settings != null)
            {
                formDocumentDesignerExtensions = new List<IFormDocumentDesignerExtension>();
                var extensions = settings.Extensions;

                if (extensions != null)
                {
                    foreach (var factory in extensions)
                    {
                        var extension = factory.CreateExtension(this);

                        if (extension != null)
                        {
                            formDocumentDesignerExtensions.Add(extension);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the adjacent locations are supported. First or Before with a reference control maps
        /// to Before, and First with no reference maps to the start of the document. Any other
        /// location appends to the end of the document, or places the control after the reference
        /// control.
        /// </summary>
        public override string AddControlToDocument(Control newControl, Control referenceControl, ControlLocation controlLocation)
        {
            if (!IsLoading)
            {
                if (newControl == null || newControl == Component)
                    throw new InvalidOperationException("ExDocDesignerAddInvalidControl");
                if (referenceControl == Component)
                    throw new InvalidOperationException("ExDocDesignerInvalidReferencedControl");

                IFormElementDesigner referenceElementDesigner = null;

                if (referenceControl != null)
                {
                    referenceElementDesigner = ControlDesignerAdapter.GetControlDesignerAdapter(referenceControl);
                    if (referenceElementDesigner == null)
                    {
                        throw new InvalidOperationException("ExDocDesignerInvalidReferencedControl");
                    }
                }

                // Child locations are rejected before the control is persisted, so nothing has
                // been changed when this throws.
                if (controlLocation == ControlLocation.FirstChild || controlLocation == ControlLocation.LastChild)
                {
                    throw new NotSupportedException(string.Format("ExDocDesignerControlLocationIsNotSupported.", controlLocation));
                }

                // A control that already has a designer is already part of the document, so it
                // cannot be added twice.
                if (designerHost.GetDesigner(newControl) != null)
                {
                    throw new ArgumentException("ExDocDesignerReferencedControlAlreadyInDocument", "newControl");
                }

                // persist the control
                string persistedControl = ControlPersister.PersistControl(newControl, designerHost).Trim();

                IFormDocument formDocument = null;
                IFormElement formElement = null;
                FormElementLocation elementLocation = FormElementLocation.Last;

                // With a reference control, First and Before both become Before, and After stays
                // After. With no reference, the root document is the target, so Before or After
                // without a reference fall through to appending at the end.
                if (referenceElementDesigner != null)
                {
                    formElement = referenceElementDesigner.FormElement;
                    formDocument = formElement.Document;

                    if (controlLocation == ControlLocation.First || controlLocation == ControlLocation.Before)
                    {
                        elementLocation = FormElementLocation.Before;
                    }
                    else if (controlLocation == ControlLocation.After)
                    {
                        elementLocation = FormElementLocation.After;
                    }
                }
                else
                {
                    formDocument = document;
                    if (controlLocation == ControlLocation.First)
                    {
                        elementLocation = FormElementLocation.First;
                    }
                }

                // The live control is handed to LoadFragment so the loaded element reuses this
                // instance rather than a copy parsed from the persisted markup. The ID returned is
                // the control's ID after its designer was created.
                controlToAdd = newControl;
                AddElementsToDocument(persistedControl, formDocument, formElement, elementLocation);

                return newControl.ID;
            }
            throw new InvalidOperationException(string.Format("ExDocDesignerIsNotReadyForOperation", "AddControlToDocument"));
        }

        public override void RemoveControlFromDocument(Control control)
        {
            Guard.ArgumentNotNull("control", control);

            // While loading, the call returns without doing anything rather than throwing.
            if (!IsLoading)
            {
                IFormElementDesigner elementDesigner = ControlDesignerAdapter.GetControlDesignerAdapter(control);

                if (elementDesigner == null)
                {
                    throw new InvalidOperationException("ExDocDesignerControlNotInDocument");
                }

                // Removal goes through the element overload, so the removing and removed events
                // are raised.
                RemoveElementFromDocument(elementDesigner.FormElement);
            }
        }

        public override ClientScriptItemCollection GetClientScriptsInDocument()
        {
            // Client script management is not supported by this designer. All three script members
            // throw.
            throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
        }

        public override void AddClientScriptToDocument(ClientScriptItem scriptItem)
        {
            throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
        }

        public override void RemoveClientScriptFromDocument(string clientScriptId)
        {
            throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
        }

        public override void SetControlID(Control control, string id)
        {
            // For a null or empty id, the site gets a generated name and the control ID is set to
            // that empty value. For example, if Unnamed1 already exists in the site's container,
            // the site name becomes Unnamed2.
            if (!String.IsNullOrEmpty(id))
            {
                base.SetControlID(control, id);
            }
            else
            {
                ISite controlSite = control.Site;
                controlSite.Name = CreateName(controlSite.Container, "Unnamed");
                control.ID = id;
            }
        }

        protected override void GetControlViewAndTag(Control control, out IControlDesignerView view, out IControlDesignerTag tag)
        {
            // A single adapter object serves as both the view and the tag for the control.
            ControlDesignerAdapter designerAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);
            view = designerAdapter;
            tag = designerAdapter;
        }

        protected override DesignerActionService CreateDesignerActionService(IServiceProvider serviceProvider)
        {
            // The site captured in Initialize is used, and the serviceProvider argument is not.
            return new ComponentDesignerActionService(site);
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            // Controls whose design-time HTML depends on load completion have their views
            // refreshed here. Exceptions are swallowed per control so that one failure does not
            // stop the others from refreshing.
            foreach (IComponent component in GetAllComponents())
            {
                Control childControl = component as Control;
                if (childControl != null)
                {
                    try
                    {
                        ControlDesignerAdapter designerAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(childControl);
                        if (designerAdapter != null && designerAdapter.DesignTimeHtmlRequiresLoadComplete)
                        {
                            designerAdapter.UpdateView();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        protected override IUrlResolutionService CreateUrlResolutionService()
        {
            // A URL resolution provider registered on the host takes precedence over the base
            // implementation.
            if (designerHost != null)
            {
                IUrlResolutionServiceProvider provider = designerHost.GetService<IUrlResolutionServiceProvider>();
                if (provider != null)
                {
                    return provider.CreateUrlResolutionService(designerHost);
                }
            }

            return base.CreateUrlResolutionService();
        }

        protected override void Dispose(bool disposing)
        {
            // Extensions are disposed before the base designer is torn down.
            if (formDocumentDesignerExtensions != null)
            {
                foreach (var ext in formDocumentDesignerExtensions)
                {
                    ext.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Internal Methods

        internal void Load(IFormDocument document)
        {
            this.document = document;

            Load();
        }

        internal void Load()
        {
            // The finally block clears isLoading even when parsing throws. In that case the
            // exception propagates and OnLoadComplete is not raised.
            isLoading = true;
            try
            {
                idGenerator.Reset();
                CreateDocument(null, null, true);
            }
            finally
            {
                isLoading = false;
            }

            OnLoadComplete(EventArgs.Empty);
        }

        /// <summary>
        /// Collects the host container's components plus every component that the control adapters
        /// report from nested containers, then drops the root component.
        /// </summary>
        internal ComponentCollection GetAllComponents()
        {
            ArrayList components = new ArrayList();
            components.AddRange(designerHost.Container.Components);

            foreach (Control control in designerHost.Container.Components)
            {
                ControlDesignerAdapter designerAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);
                if (designerAdapter != null)
                {
                    designerAdapter.GetAllComponents(components);
                }
            }

            components.Remove(designerHost.RootComponent);
            return new ComponentCollection((IComponent[])components.ToArray(typeof(IComponent)));
        }

        /// <summary>
        /// Walks outward from a region: the region's own container is used if it has one; otherwise
        /// the search moves to the parent region of the region's owning designer. The host
        /// container is returned when the chain ends or the region is null.
        /// </summary>
        internal IContainer GetContainerFromRegion(DesignerRegionAdapter regionAdapter)
        {
            while (regionAdapter != null)
            {
                IContainer container = regionAdapter.GetContainer();
                if (container != null)
                {
                    return container;
                }

                ControlDesignerAdapter parentDesignerAdapter = regionAdapter.ParentDesignerAdapter;
                if (parentDesignerAdapter == null)
                {
                    break;
                }

                regionAdapter = parentDesignerAdapter.ParentRegionAdapter;
            }

            return designerHost.Container;
        }

        /// <summary>
        /// Creates and loads a nested fragment from markup, as opposed to the root document.
        /// </summary>
        internal IFormDocument CreateDocument(string content, DesignerRegionAdapter parentRegionAdapter)
        {
            return CreateDocument(content, parentRegionAdapter, false);
        }

        internal void Flush()
        {
            Save();
        }

        /// <summary>
        /// Listeners are told the document changed only after the full reload has finished.
        /// </summary>
        internal void Reload()
        {
            Load();
            changeService.OnDocumentChanged();
        }

        internal void Save()
        {
            SaveDocument(document);
        }

        /// <summary>
        /// Only the document's top-level elements are visited here. Control elements backed by a
        /// ControlDesignerAdapter write their current state back to markup, and all other elements
        /// are skipped.
        /// </summary>
        internal void SaveDocument(IFormDocument document)
        {
            if (document == null)
                return;

            SaveElements(document.Elements);
        }

        internal void SaveElements(IEnumerable<IFormElement> elements)
        {
            foreach (IFormElement element in elements)
            {
                if (element.IsControl)
                {
                    ControlDesignerAdapter controlElement = element.Designer as ControlDesignerAdapter;
                    if (controlElement != null)
                    {
                        controlElement.PersistControl();
                    }
                }
            }
        }

        internal void UnloadDocument(IFormDocument document)
        {
            document.Destroy();
        }

        /// <summary>
        /// Returns null for an unknown id, because TryGetValue leaves the out value at its default.
        /// </summary>
        internal IFormElementDesigner GetElementDesignerInternal(string elementDesignerId)
        {
            IFormElementDesigner result = null;
            idToElementDesignerMap.TryGetValue(elementDesignerId, out result);
            return result;
        }

        /// <summary>
        /// Returns the element's content from its owning document, or null when the id is unknown
        /// or the designer is not a FormElementDesigner.
        /// </summary>
        internal IEnumerable<IFormElement> GetElement(string elementId)
        {
            FormElementDesigner myElementDesigner = GetElementDesignerInternal(elementId) as FormElementDesigner;
            if (myElementDesigner != null)
            {
                return myElementDesigner.FormElement.Document.GetElementContent(myElementDesigner.FormElement);
            }
            return null;
        }

        /// <summary>
        /// The target document is resolved in this order: the reference element's document if one
        /// is given; otherwise the root document when no control id is given; otherwise the
        /// document of the control's region at the given index.
        /// </summary>
        internal IEnumerable<IFormElement> AddElementsToDocument(string content, string referenceControlId, int referenceRegionIndex, string referenceElementId, FormElementLocation location)
        {
            IFormDocument myDocument = null;
            IFormElement myElementReference = null;
            if (!String.IsNullOrEmpty(referenceElementId))
            {
                myElementReference = GetElementDesignerInternal(referenceElementId).FormElement;
                myDocument = myElementReference.Document;
            }
            else
            {
                if (String.IsNullOrEmpty(referenceControlId))
                {
                    myDocument = document;
                }
                else
                {
                    ControlDesignerAdapter controlDesigner = GetElementDesignerInternal(referenceControlId) as ControlDesignerAdapter;
                    myDocument = controlDesigner.GetRegion(referenceRegionIndex).Document;
                }
            }

            return AddElementsToDocument(content, myDocument, myElementReference, location);
        }

        /// <summary>
        /// Resolves the element and the target document the same way as AddElementsToDocument. It
        /// then either moves the markup within one container or removes and re-adds it across
        /// containers, and raises moving and moved events around the operation.
        /// </summary>
        internal IEnumerable<IFormElement> MoveElement(string elementId, string referenceControlId, int referenceRegionIndex, string referenceElementId, FormElementLocation location)
        {
            IEnumerable<IFormElement> result = null;
            IFormElement myElement = null;
            IFormDocument myElementDocument = null;
            IFormElement myElementReference = null;
            IFormDocument myReferenceElementDocument = null;

            myElement = GetElementDesignerInternal(elementId).FormElement;
            myElementDocument = myElement.Document;

            if (!String.IsNullOrEmpty(referenceElementId))
            {
                myElementReference = GetElementDesignerInternal(referenceElementId).FormElement;
                myReferenceElementDocument = myElementReference.Document;
            }
            else
            {
                if (String.IsNullOrEmpty(referenceControlId))
                {
                    myReferenceElementDocument = document;
                }
                else
                {
                    ControlDesignerAdapter controlDesigner = GetElementDesignerInternal(referenceControlId) as ControlDesignerAdapter;
                    myReferenceElementDocument = controlDesigner.GetRegion(referenceRegionIndex).Document;
                }
            }

            // When the element leaves its document, its controls are persisted first so the markup
            // that travels holds their current state.
            if (myReferenceElementDocument != myElementDocument)
            {
                SaveElements(myElement.Document.GetElementContent(myElement));
            }

            IContainer moveToContainer = GetContainerFromRegion(myReferenceElementDocument.ParentRegion as DesignerRegionAdapter);
            IContainer moveFromContainer = null;
            if (myReferenceElementDocument == myElementDocument)
            {
                moveFromContainer = moveToContainer;
            }
            else
            {
                moveFromContainer = GetContainerFromRegion(myElementDocument.ParentRegion as DesignerRegionAdapter);
            }

            FormDocumentFragmentEventArgs eventArgs = new FormDocumentFragmentEventArgs(myElement, myReferenceElementDocument, myElementReference, location);

            // The moving event's State is carried into the moved event, so handlers can pass data
            // between the two notifications.
            changeService.OnElementMoving(eventArgs);

                inFormElementsMoving = true;
                movingThroughContainers = false;
                try {
                    // Within one container the document moves the markup and the existing
                    // designers stay in place. Across containers the content is removed and
                    // re-added, so the controls are parsed again and registered in the new
                    // container.
                    if (moveToContainer == moveFromContainer) {
                        result = MoveElementInContainer(myElementDocument, myElement, myReferenceElementDocument, myElementReference, location);
                    } else {
                        movingThroughContainers = true;
                        // The outer markup is captured before removal, because removal takes it
                        // out of the document.
                        var movedContent = myElement.OuterContent;
                        RemoveElementFromDocument(myElement);
                        result = AddElementsToDocument(movedContent, myReferenceElementDocument, myElementReference, location);
                    }
                } finally {
                    // Both flags are cleared even if the move throws, so later adds and removes
                    // raise their events normally.
                    inFormElementsMoving = false;
                    movingThroughContainers = false;
                }

            // The source region is saved after the move so its owning control reflects the
            // removal.
            DesignerRegionAdapter regionAdapter = myElementDocument.ParentRegion as DesignerRegionAdapter;
            if (regionAdapter != null)
            {
                regionAdapter.Save();
            }

            // The result is copied into a list for the event, and the same sequence is returned to
            // the caller.
            changeService.OnElementMoved(new FormDocumentFragmentEventArgs(result.ToList(), myReferenceElementDocument, myElementReference, location, eventArgs.State));

            return result;
        }

        /// <summary>
        /// Returns false without any effect when the id has no registered designer.
        /// </summary>
        internal bool RemoveElementFromDocument(string elementId)
        {
            var result = false;
            IFormElementDesigner elementDesigner = GetElementDesignerInternal(elementId);
            if (elementDesigner != null)
            {
                RemoveElementFromDocument(elementDesigner.FormElement);
                result = true;
            }

            return result;
        }

        internal void ResizeElement(string elementId, int width, int height)
        {
            // Unknown ids and designers that are not FormElementDesigner are ignored silently.
            // SetElementPosition follows the same rule.
            FormElementDesigner elementDesigner = GetElementDesignerInternal(elementId) as FormElementDesigner;
            if (elementDesigner != null)
            {
                elementDesigner.ResizeElement(width, height);
            }
        }

        internal void SetElementPosition(string elementId, int left, int top)
        {
            FormElementDesigner elementDesigner = GetElementDesignerInternal(elementId) as FormElementDesigner;
            if (elementDesigner != null)
            {
                elementDesigner.SetElementPosition(left, top);
            }
        }

        /// <summary>
        /// Looks up the toolbox through the provider, then the tool by id. Each step that finds
        /// nothing leads to the empty result at the end.
        /// </summary>
        internal IEnumerable<IFormElement> InvokeToolboxItem(string toolboxId, string toolId, string referenceControlId, int referenceRegionIndex, string referenceElementId, FormElementLocation location)
        {
            IToolboxServiceProvider toolboxServiceProvider = (IToolboxServiceProvider) GetService(typeof(IToolboxServiceProvider));
            if (toolboxServiceProvider != null)
            {
                ToolboxService myToolboxService = toolboxServiceProvider.GetToolboxService(designerHost, toolboxId);
                if (myToolboxService != null)
                {
                    IFormToolboxItem formToolboxItem = myToolboxService.GetToolboxItem(toolId) as IFormToolboxItem;
                    if (formToolboxItem != null)
                    {
                        string html = null;
                        string designTimeHtml = formToolboxItem.GetToolHtml(designerHost);
                        // For web control tools the HTML is a format string whose {0} is replaced
                        // with the tag prefix registered for the tool's type. For example, a
                        // prefix of asp turns a {0}:Button tag into asp:Button.
                        WebControlToolboxItem webControlToolboxItem = formToolboxItem as WebControlToolboxItem;
                        if (webControlToolboxItem != null)
                        {
                            Type toolType = webControlToolboxItem.GetToolType(designerHost);
                            string tagPrefix = referenceManager.GetTagPrefix(toolType);
                            html = string.Format(designTimeHtml, tagPrefix);
                        }
                        else
                        {
                            html = formToolboxItem.GetToolHtml(designerHost);
                        }

                        // Empty HTML adds nothing. Otherwise automatic ID generation is on only
                        // for this add and is cleared in the finally block.
                        if (!String.IsNullOrEmpty(html))
                        {
                            // if we're adding a Control, it needs a newly assigned ID
                            autoGenerateControlID = true;
                            try
                            {
                                return AddElementsToDocument(html, referenceControlId, referenceRegionIndex, referenceElementId, location);
                            }
                            finally
                            {
                                autoGenerateControlID = false;
                            }

                        }
                    }
                }
            }

            return new IFormElement[0];
        }

        /// <summary>
        /// Resolves the target document like AddElementsToDocument, picks a container for it, and
        /// inserts whatever markup the named generator returns. Empty output adds nothing.
        /// </summary>
        internal IEnumerable<IFormElement> InvokeUIGenerator(string queryName, string templateName, string propertyName, string referenceControlId, int referenceRegionIndex, string referenceElementId, FormElementLocation location)
        {
            IFormDocument myDocument = null;
            if (!String.IsNullOrEmpty(referenceElementId))
            {
                myDocument = GetElementDesignerInternal(referenceElementId).FormElement.Document;
            }
            else
            {
                if (String.IsNullOrEmpty(referenceControlId))
                {
                    myDocument = document;
                }
                else
                {
                    ControlDesignerAdapter controlDesigner = GetElementDesignerInternal(referenceControlId) as ControlDesignerAdapter;
                    myDocument = controlDesigner.GetRegion(referenceRegionIndex).Document;
                }
            }

            IContainer myContainer = null;
            // The root document has no parent region, so it uses the host container. Nested
            // documents search outward through their regions.
            if(myDocument.ParentRegion == null)
                myContainer = designerHost.Container;
            else
            {
                DesignerRegionAdapter regionAdapter = (DesignerRegionAdapter)myDocument.ParentRegion;
                myContainer = GetContainerFromRegion(regionAdapter);
            }
            string html = UIGenerationManager.InvokeGenerator(queryName, templateName, propertyName, myContainer, designerHost);
            if (!String.IsNullOrEmpty(html))
            {
                return AddElementsToDocument(html, referenceControlId, referenceRegionIndex, referenceElementId, location);
            }

            return new IFormElement[0];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Uses the host's page builder if one is registered, otherwise a new one. The root
        /// component must be a UserControl; it is added to the built page before DesignerInitialize
        /// runs.
        /// </summary>
        private void InitializeComponent()
        {
            DesignTimePageBuilder pageBuilder = designerHost.GetService<DesignTimePageBuilder>() ?? new DesignTimePageBuilder();
            Page page = pageBuilder.BuildPage(designerHost);
            UserControl uc = (UserControl)Component;

            page.Controls.Add(uc);
            uc.DesignerInitialize();
        }

        /// <devdoc>
        ///    <para>
        ///       Called when the designer component is changing.
        ///    </para>
        /// </devdoc>
        private void OnComponentChanging(object sender, ComponentChangingEventArgs ce)
        {
            // Components that are not controls, and controls without a designer adapter, are
            // ignored.
            Control control = ce.Component as Control;
            if (control != null)
            {
                ControlDesignerAdapter controlDesigner = ControlDesignerAdapter.GetControlDesignerAdapter(control);
                if (controlDesigner != null)
                {
                    controlDesigner.OnComponentChanging(sender, ce);
                }
            }
        }

        /// <devdoc>
        ///    <para>
        ///       Called when the designer component is changed.
        ///    </para>
        /// </devdoc>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            Control control = ce.Component as Control;
            if (control != null)
            {
                ControlDesignerAdapter controlDesigner = ControlDesignerAdapter.GetControlDesignerAdapter(control);
                if (controlDesigner != null)
                {
                    controlDesigner.OnComponentChanged(sender, ce);
                }
            }
        }

        /// <summary>
        /// Used for markup elements that are not controls. The factory builds the designer, which
        /// is then initialized against this root designer.
        /// </summary>
        protected virtual IFormElementDesigner CreateFormElementDesigner(IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            FormElementDesigner elementDesigner = elementDesignerFactory.CreateFormElementDesigner(element, parentRegionAdapter);
            elementDesigner.Initialize(this);
            return elementDesigner;
        }

        /// <summary>
        /// Chooses the ID a new control is registered under, adds the control to the container
        /// resolved from its region, and creates its designer. If designer initialization fails,
        /// the control is taken back out of the container.
        /// </summary>
        protected virtual IFormElementDesigner CreateFormElementDesigner(Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            string controlID = control.ID;
            string oldID = null;
            bool renameElement = false;

            // The ID is trimmed, so an ID made only of spaces counts as empty below.
            if (controlID != null)
            {
                controlID = controlID.Trim();
            }

            IContainer container = GetContainerFromRegion(parentRegionAdapter);
            bool newIDGenerated = false;
            if (string.IsNullOrEmpty(controlID))
            {
                // A user control without an ID gets an UnnamedN name in the container only; its ID
                // property is left unset.
                if (control is UserControl)
                {
                    controlID = CreateName(container, "Unnamed");
                }
                else if (autoGenerateControlID && !extenderService.IsDataControlExtender(control))
                {
                    controlID = CreateName(container, control.GetType().Name);
                    // we want to assign the ID on the actual control since it's not specified
                    // in the markup
                    control.ID = controlID;
                    newIDGenerated = true;
                }
            }
            else
            {
                // If the id is specified but it collides with an old lingering component, than we need to create a new id
                // else the control designer adapter will fail to get registered in the designer.
                if (inFormElementsMoving && container.Components[controlID] != null)
                {
                    oldID = controlID;
                    controlID = CreateName(container, controlID);
                    control.ID = controlID;
                    newIDGenerated = true;
                    renameElement = true;
                }
            }

            FormElementDesigner elementDesigner = null;
            try
            {
                // The designer is created before the control joins the container, and it is
                // initialized after the control has joined.
                elementDesigner = elementDesignerFactory.CreateFormElementDesigner(control, element, parentRegionAdapter);

                container.Add(control, controlID);
                elementDesigner.Initialize(this);

                // A generated ID is written into the element's markup as an ID attribute, so
                // persisting keeps it.
                if (newIDGenerated)
                {
                    ((IControlDesignerTag)elementDesigner).SetAttribute("ID", controlID);
                }

                if (renameElement)
                {
                    // The rename event reports both the old ID and the new one, so listeners can
                    // update references to the moved control.
                    changeService.OnElementRename(new FormElementRenameEventArgs(element, oldID, controlID));
                }
            }
            catch (Exception e)
            {
                // The control is removed from the container before the exception is rethrown, so
                // no half-registered control is left behind.
                container.Remove(control);
                throw e;
            }

            return elementDesigner;
        }

        /// <summary>
        /// Used when even the placeholder control cannot get a designer. The designer shows the
        /// given pre-rendered HTML instead.
        /// </summary>
        protected virtual IFormElementDesigner CreateErrorFormElementDesigner(IFormElement element, DesignerRegionAdapter parentRegionAdapter, string designTimeHtml)
        {
            FormElementDesigner elementDesigner = elementDesignerFactory.CreateErrorFormElementDesigner(element, parentRegionAdapter, designTimeHtml);
            elementDesigner.Initialize(this);
            return elementDesigner;
        }

        /// <summary>
        /// Stands in for an element whose control could not be created. Its attributes select a
        /// designer that exposes no properties and an adapter provider for it.
        /// </summary>
        [Designer(typeof(ErrorControlDesigner))]
        [FormElementDesignerProvider(typeof(ErrorHtmlControlDesignerAdapterProvider))]
        private class ErrorControl : Control
        {
            /// <summary>
            /// Placeholders: {0} is the heading text, {1} is the element's tag name and {2} is the
            /// exception message.
            /// </summary>
            static readonly string ErrorDesignTimeHtmlTemplate =
                "<table cellpadding=\"4\" cellspacing=\"0\" style=\"font: messagebox; color: buttontext; background-color: buttonface; border: solid 1px; border-top-color: buttonhighlight; border-left-color: buttonhighlight; border-bottom-color: buttonshadow; border-right-color: buttonshadow\">\r\n" +
                "                <tr><td nowrap><span style=\"font-weight: bold; color: red\">{0}</span> - {1}</td></tr>\r\n" +
                "                <tr><td>{2}</td></tr>\r\n" +
                "              </table>";

            Exception error;
            string tagName;

            internal ErrorControl(Exception error, string tagName)
            {
                this.error = error;
                this.tagName = tagName;
            }

            internal Exception Error
            {
                get
                {
                    return error;
                }
            }

            internal string TagName
            {
                get
                {
                    return tagName;
                }
            }

            protected override void Render(HtmlTextWriter writer)
            {
                // The template is filled with the invariant culture, so the placeholder only
                // renders the error details.
                writer.Write(String.Format(
                  CultureInfo.InvariantCulture,
                  ErrorDesignTimeHtmlTemplate,
                  "Error Creating Control", TagName, Error.Message));
            }

            internal class ErrorControlDesigner : System.Web.UI.Design.ControlDesigner
            {
                public ErrorControlDesigner()
                {
                }

                protected override void PostFilterProperties(IDictionary properties)
                {
                    // Clearing the dictionary leaves the placeholder with no editable properties.
                    properties.Clear();
                }
            }

            internal class ErrorHtmlControlDesignerAdapterProvider : FormElementDesignerProvider
            {
                public ErrorHtmlControlDesignerAdapterProvider()
                {
                }

                public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
                {
                    // Returns a plain adapter subclass for the placeholder control.
                    return new ErrorHtmlControlDesignerAdapter(control, element, parentRegionAdapter);
                }

                class ErrorHtmlControlDesignerAdapter : ControlDesignerAdapter
                {
                    internal ErrorHtmlControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
                        : base(control, element, parentRegionAdapter)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Returns the first name of the form baseName followed by a number, starting at 1, that
        /// the container does not already contain. For example, with Button1 and Button2 taken the
        /// result is Button3. A null container yields baseName with no suffix.
        /// </summary>
        string CreateName(IContainer container, string baseName)
        {
            if (container != null)
            {
                int suffix = 1;
                string name = baseName + suffix.ToString(CultureInfo.InvariantCulture);
                while (container.Components[name] != null)
                {
                    suffix++;
                    name = baseName + suffix.ToString(CultureInfo.InvariantCulture);
                }

                return name;
            }

            return baseName;
        }

        private void OnFormDocumentFragmentLoaded(IEnumerable<IFormElement> elements, DesignerRegionAdapter parentRegionAdapter)
        {
            if (FragmentLoaded != null)
            {
                FragmentLoaded(this, new FormDocumentFragmentLoadedEventArgs(elements, parentRegionAdapter));
            }
        }

        private IFormDocument CreateDocument(string content, DesignerRegionAdapter parentRegionAdapter, bool isRootDocument)
        {
            // The root path reuses the document assigned in Load and ignores content. Other paths
            // create a fragment from the markup.
            IFormDocument document = isRootDocument ? this.document : this.document.CreateDocumentFragment(content);

            // A nested fragment's parent element is the element of the designer that owns the
            // region, and the root has none. Initialization must happen before loading so elements
            // know their document context.
            document.Initialize(this, parentRegionAdapter, parentRegionAdapter != null ? parentRegionAdapter.ParentDesignerAdapter.FormElement : null);
            LoadFragment(document.Elements, parentRegionAdapter);

            return document;
        }

        /// <summary>
        /// Gives each element a designer. Control and data binding elements are parsed with the
        /// register directives prepended, so tag prefixes resolve when the markup is parsed on its
        /// own. Other elements get element designers.
        /// </summary>
        private void LoadFragment(IEnumerable<IFormElement> elements, DesignerRegionAdapter parentRegionAdapter)
        {
            string html = referenceManager.GetRegisterDirectivesHtml();
            // When the region restricts its child control type, a control that is not assignable
            // to it gets no designer and therefore no designer id.
            Type childControlType = parentRegionAdapter == null ? null : parentRegionAdapter.ChildControlType;
            foreach (IFormElement childElement in elements)
            {
                IFormElementDesigner elementDesigner = null;
                if (childElement.IsControl || childElement.IsDataBindingExpression)
                {
                    try
                    {
                        Control control = null;
                        if (controlToAdd != null) //When adding a control through AddControlToDocument
                        {
                            control = controlToAdd;
                            controlToAdd = null;
                        }
                        else
                        {
                            string d = html + childElement.Content.ToString();
                            control = DesignTimeTemplateParser.ParseControl(new DesignTimeParseData(designerHost, d));
                        }

                        if (childControlType == null || childControlType.IsAssignableFrom(control.GetType()))
                        {
                            elementDesigner = CreateFormElementDesigner(control, childElement, parentRegionAdapter);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed parse or designer creation is replaced by an ErrorControl that
                        // keeps the exception and tag name. Its ID is copied from the markup after
                        // its designer exists.
                        ErrorControl errorControl = new ErrorControl(e, childElement.TagName);
                        try
                        {
                            elementDesigner = CreateFormElementDesigner(errorControl, childElement, parentRegionAdapter);
                            errorControl.ID = childElement.GetAttribute("ID");
                        }
                        catch
                        {
                            // If the placeholder cannot be registered either, it is rendered to
                            // HTML and shown through an error designer that has no control.
                            StringWriter bw = new StringWriter(CultureInfo.InvariantCulture);

                            errorControl.RenderControl(new HtmlTextWriter(bw));
                            elementDesigner = CreateErrorFormElementDesigner(childElement, parentRegionAdapter, bw.ToString());
                        }
                    }
                }
                else if (childElement.IsElement)
                {
                    elementDesigner = CreateFormElementDesigner(childElement, parentRegionAdapter);
                }

                if (elementDesigner != null)
                {
                    // Only elements that received a designer get an id and a map entry.
                    string designerId = idGenerator.NextId();
                    childElement.DesignerId = designerId;
                    idToElementDesignerMap[designerId] = elementDesigner;
                }
            }

            // The fragment event fires once, after every element in the fragment has been
            // processed.
            OnFormDocumentFragmentLoaded(elements, parentRegionAdapter);
        }

        private IEnumerable<IFormElement> AddElementsToDocument(string content, IFormDocument document, IFormElement referenceElement, FormElementLocation location)
        {
            List<IFormElement> addedElements = null;
            // Content is normalized with the same routine the document loader uses before it is
            // inserted.
            content = NormalizeContentString(content);
            addedElements = new List<IFormElement>(document.AddFormElementContent(content, referenceElement, location));

            // A move within one container keeps the existing designers, so loading is skipped.
            // Plain adds and cross-container moves parse and register the new elements.
            if (!inFormElementsMoving || movingThroughContainers)
            {
                LoadFragment(addedElements, (DesignerRegionAdapter)document.ParentRegion);
            }

            // During a move only the moving and moved events are raised, not an added event.
            if (!inFormElementsMoving)
            {
                changeService.OnElementAdded(new FormDocumentFragmentEventArgs(addedElements, document, referenceElement, location));
            }

            return addedElements;
        }

        private void RemoveElementFromDocument(IFormElement element)
        {
            IFormDocument elementDocument = element.Document;
            List<IFormElement> addedElements = new List<IFormElement>(elementDocument.GetElementContent(element));
            FormElementEventArgs elementEventArgs = null;
            // Removal of the markup always happens. Only the removing and removed events are
            // suppressed while a move is in progress.
            if (!inFormElementsMoving) {
                elementEventArgs = new FormElementEventArgs(element);
                changeService.OnElementRemoving(elementEventArgs);
            }

            elementDocument.RemoveFormElementContent(element);
            if (!inFormElementsMoving) {
                changeService.OnElementRemoved(elementEventArgs);
            }
        }

        private IEnumerable<IFormElement> MoveElementInContainer(IFormDocument elementDocument, IFormElement element, IFormDocument referenceElementDocument, IFormElement referenceElement, FormElementLocation location)
        {
            return new List<IFormElement>(elementDocument.MoveFormElementContent(element, referenceElementDocument, referenceElement, location));
        }

        private void OnFormElementRemoved(IFormElement element)
        {
            // when in a MoveElement cycle we don't need to destroy or remove the IFormElementDesigner
            if (!inFormElementsMoving || movingThroughContainers) {
                // The map entry is removed under the designer's own id before the designer is
                // destroyed.
                var designer = element.Designer as FormElementDesigner;
                if (designer != null)
                {
                    idToElementDesignerMap.Remove(designer.Id);
                    designer.Destroy();
                }
            }
        }

        private static string NormalizeContentString(string content)
        {
            return FormDocumentLoader.NormalizeDocumentContentString(content);
        }

        #endregion

        #region Interface Implementations

        object IRootDesigner.GetView(ViewTechnology technology)
        {
            // No view object is returned for any technology.
            return null;
        }

        /// <summary>
        /// Changes to the control directive need no handling here.
        /// </summary>
        void IFormDocumentDesignerInternal.OnControlDirectiveChanged()
        {
        }

        void IFormDocumentDesignerInternal.OnRegisterDirectivesChanged()
        {
            // Changed register directives are forwarded so the reference manager can refresh the
            // tag prefixes it reports.
            if(referenceManager!=null)
                referenceManager.OnDocumentDirectivesChanged();
        }

        void IFormDocumentDesignerInternal.OnFormElementRemoved(IFormElement element)
        {
            OnFormElementRemoved(element);
        }

        #endregion

        /// <summary>
        /// Public lookup by designer id. It returns null for unknown ids and for designers that are
        /// not FormElementDesigner.
        /// </summary>
        public FormElementDesigner GetElementDesigner(string elementDesignerId)
        {
            return GetElementDesignerInternal(elementDesignerId) as FormElementDesigner;
        }
    }
}
