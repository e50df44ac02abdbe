/*
 * Renders a user control at design time by loading its markup file into a separate nested design
 * surface and joining the design-time HTML of its elements. When nothing can be rendered, the
 * control shows a placeholder instead. The designer turns the control's tag prefix and name into a
 * virtual path, and both the smart-tag lists and the rendering work from that path. A
 * case-insensitive set of virtual paths is shared through the host's dictionary service under the
 * key "SQ_AntiRecursionDictionary". It holds the files currently being rendered, so a control that
 * contains itself produces an error block instead of endless nesting. The nested surface borrows
 * selected services from the host and is disposed in a finally block after each render.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Web;

#endregion

namespace System.Web.UI.Design
{
    /// <summary>
    /// Provides design-mode support for ASP.NET user controls.
    /// </summary>
    public class UserControlDesignerEx : ControlDesigner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlDesignerEx"/> class.
        /// </summary>
        public UserControlDesignerEx()
        {
        }

        /// <summary>
        /// Gets the designer action lists that support the smart tag panel.
        /// </summary>
        /// <returns>A collection of the designer action lists.</returns>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The base designer's lists come first, followed by the Refresh list and, when it
                // applies, the Edit list appended by GetActionLists.
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                // Add base action list.
                actionLists.AddRange(base.ActionLists);
                // Add extra action list.
                GetActionLists(this, VirtualPath, actionLists);
                return actionLists;
            }
        }

        private string VirtualPath
        {
            get
            {
                // Expects a "prefix:name" tag such as "uc:Header"; the part before the colon and
                // the part after it are passed to the reference manager as prefix and name.
                string[] splits = ((IUserControlDesignerAccessor)Component).TagName.Split(':');
                return RootDesigner.ReferenceManager.GetUserControlPath(splits[0], splits[1]);
            }
        }

        /// <summary>
        /// Gets the HTML markup that is used to represent the control at design time.
        /// </summary>
        /// <returns>The HTML markup that is used to represent the control at design time.</returns>
        public override string GetDesignTimeHtml()
        {
            // The path is resolved on every call, so a changed tag registration takes effect on
            // the next render.
            string virtualPath = VirtualPath;
            if (!string.IsNullOrEmpty(virtualPath))
            {
                string designTimeHtml = GetDesignTimeHtml((Control)Component, virtualPath);
                // An empty result means the user control has no visible content, and that case
                // falls through to the placeholder just like a missing path.
                if (!string.IsNullOrEmpty(designTimeHtml))
                    return designTimeHtml;
            }
            return CreatePlaceHolderDesignTimeHtml();
        }

        /// <summary>
        /// The Refresh list is added whenever the path passes IsValidUserControlVirtualPath, which
        /// includes a null or empty path. The Edit list is added only when the control has a
        /// designer adapter and the resolved file has a form view template.
        /// </summary>
        internal static void GetActionLists(ControlDesigner designer, string virtualPath, DesignerActionListCollection lists)
        {
            if (IsValidUserControlVirtualPath(virtualPath))
            {
                // Add new action list.
                lists.Add(new UserControlActionList(designer));

                ControlDesignerAdapter designerAdapter = ControlDesignerAdapter.GetControlDesignerAdapter((Control)designer.Component);
                if (designerAdapter != null)
                {
                    try
                    {
                        FormDocumentDesigner rootDesigner = designerAdapter.RootDesigner;
                        // The path is combined with the hosting document's URL so that a relative
                        // user control path is resolved from the page that contains it.
                        VirtualFile virtualFile = HostingEnvironment.VirtualPathProvider.GetFile(HostingEnvironment.VirtualPathProvider.CombineVirtualPaths(rootDesigner.DocumentUrl, virtualPath));
                        if ((virtualFile != null) && (AspFormsRuntime.VirtualPathProvider.GetFormViewTemplate(virtualFile) != null))
                        {
                            // If the user control has a matching template, add a menu option to edit it.
                            lists.Add(new EditUserControlActionList(designer));
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns null when the component is not sited or the path contains tag characters. In
        /// every other case it returns the rendered HTML, an empty string, or an error block, and
        /// it never throws.
        /// </summary>
        internal static string GetDesignTimeHtml(Control component, string virtualPath)
        {
            if (component.Site == null || !IsValidUserControlVirtualPath(virtualPath))
                return null;

            IDesignerHost designerHost = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
            // The cast requires the host's root designer to be a WebFormsRootDesigner, because its
            // DocumentUrl and error-block generation are used below.
            WebFormsRootDesigner rootDesigner = (WebFormsRootDesigner)designerHost.GetDesigner(designerHost.RootComponent);

            string userControlVirtualPath = virtualPath;

            // Make sure the virtual path is absolute
            if (!VirtualPathUtility.IsAbsolute(userControlVirtualPath))
                userControlVirtualPath = HostingEnvironment.VirtualPathProvider.CombineVirtualPaths(rootDesigner.DocumentUrl, userControlVirtualPath);

            // Gets file for the user control allowing design-time html not to get tied up with request processing.
            VirtualFile virtualFile = HostingEnvironment.VirtualPathProvider.GetFile(userControlVirtualPath);
            if (virtualFile == null)
                return rootDesigner.GenerateErrorDesignTimeHtml(component, null, "The file '" + virtualPath + "' was not found.");

            // Get anti recursion dictionary.
            HashSet<string> antiRecursionDictionary = null;
            // When the host offers a dictionary service, the set started by an outer render is
            // picked up here, so every nested render shares one set.
            IDictionaryService dictionaryService = (IDictionaryService)designerHost.GetService(typeof(IDictionaryService));
            if (dictionaryService != null)
                antiRecursionDictionary = (HashSet<string>)dictionaryService.GetValue("SQ_AntiRecursionDictionary");
            // Create new anti recursion dictionary?
            if (antiRecursionDictionary == null)
            {
                // A new set is seeded with the root document's URL, so a user control that
                // references the page being designed is also reported as a cycle.
                antiRecursionDictionary = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                antiRecursionDictionary.Add(rootDesigner.DocumentUrl);
            }

            // Check for recursion.
            if (antiRecursionDictionary.Contains(userControlVirtualPath))
                return rootDesigner.GenerateErrorDesignTimeHtml(component, null, "Cycle detected, " + component.GetType().Name + " cannot contain itself.");

            DesignSurfaceManager subDesignSurfaceManager = null;
            FormDesignSurface subDesignSurface = null;

            try
            {
                // The manager registers a loader for this file and copies selected host services
                // before the surface is created.
                subDesignSurfaceManager = new UserControlFormDesignSurfaceManager(virtualFile, designerHost);
                subDesignSurface = (FormDesignSurface)subDesignSurfaceManager.CreateDesignSurface(subDesignSurfaceManager);

                // Add the user control to the anti recursion dictionary.
                antiRecursionDictionary.Add(userControlVirtualPath);

                // Prepopulate the anti recursion dictionary in the new design surface.
                if (dictionaryService == null)
                    dictionaryService = (IDictionaryService)subDesignSurface.GetService(typeof(IDictionaryService));
                dictionaryService.SetValue("SQ_AntiRecursionDictionary", antiRecursionDictionary);

                subDesignSurface.BeginLoad(new FormDesignerLoader());

                // Check for load errors.
                if (subDesignSurface.LoadErrors != null && subDesignSurface.LoadErrors.Count > 0)
                {
                    // Rethrow first.
                    foreach (object oException in subDesignSurface.LoadErrors)
                    {
                        if (oException is Exception)
                            throw (Exception)oException;
                        else
                            throw new Exception(oException.ToString());
                    }
                }

                IDesignerHost subDesignerHost = ((IDesignerHost)subDesignSurface.GetService(typeof(IDesignerHost)));
                // The root designer of the nested surface is the UserControlFormDocumentDesigner
                // created by UserControlFormDesignSurface.
                FormDocumentDesigner documentDesigner = (FormDocumentDesigner)subDesignerHost.GetDesigner(subDesignerHost.RootComponent);

                StringBuilder renderedContent = new StringBuilder();
                RenderDesignTimeHtml(renderedContent, documentDesigner.Document, designerHost, rootDesigner);
                string designTimeHtml = renderedContent.ToString().Trim();

                // Wrap control if it contains static content-
                if (designTimeHtml.Length > 0)
                    designTimeHtml = "<div>" + designTimeHtml + "</div>";
                return designTimeHtml;
            }
            catch (Exception error)
            {
                // Any load or render failure becomes an error block that carries the exception
                // message, in place of the control.
                return rootDesigner.GenerateErrorDesignTimeHtml(component, null, error.Message);
            }
            finally
            {
                // Clean up
                antiRecursionDictionary.Remove(userControlVirtualPath);
                if (subDesignSurface != null)
                {
                    // Failures during disposal are ignored so that cleanup cannot replace the
                    // result already being returned.
                    try { subDesignSurface.Dispose(); }
                    catch { };
                }
                if (subDesignSurfaceManager != null)
                {
                    try { subDesignSurfaceManager.Dispose(); }
                    catch { };
                }
            }
        }

        /// <summary>
        /// Returns true for null, empty or whitespace-only input, and false only when the trimmed
        /// path contains '&lt;' or '&gt;'. For example, "&lt;%= Path %&gt;" gives false and
        /// "~/Controls/Header.ascx" gives true.
        /// </summary>
        internal static bool IsValidUserControlVirtualPath(string virtualPath)
        {
            // Test for tags so we don't get unhandled exceptions from VirtualPathUtility.IsAbsolute.
            if (virtualPath != null)
            {
                virtualPath = virtualPath.Trim();
                int virtualPathLength = virtualPath.Length;
                if (virtualPathLength > 0)
                {
                    for (int i = 0; i < virtualPathLength; i++)
                    {
                        int ch = virtualPath[i];
                        if (ch == '<' || ch == '>')
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the document's elements in order. Static markup, text and end tags are copied as
        /// they are. Control elements with an HtmlControlDesignerAdapter are rendered through it
        /// unless their control type carries NonVisualControlAttribute, and any other element adds
        /// nothing.
        /// </summary>
        private static void RenderDesignTimeHtml(StringBuilder writer, IFormDocument document, IDesignerHost designerHost, WebFormsRootDesigner rootDesigner)
        {
            foreach (IFormElement element in document.Elements)
            {
                // Static markup is written as is.
                if (element.IsElement || element.IsText || element.IsEndElement)
                {
                    writer.Append(element.ToString());
                }
                else
                {
                    HtmlControlDesignerAdapter designerAdapter = element.Designer as HtmlControlDesignerAdapter;
                    if (designerAdapter != null && !Attribute.IsDefined(designerAdapter.ControlType, typeof(NonVisualControlAttribute)))
                    {
                        try
                        {
                            string designTimeHtml = designerAdapter.DesignTimeHtml;
                            ControlDesignerAdapter controlDesignerAdapter = designerAdapter as ControlDesignerAdapter;
                            // A control with displayed regions has its HTML parsed into a fragment
                            // so that each region's content can be inserted into the element that
                            // hosts it.
                            if (controlDesignerAdapter != null && controlDesignerAdapter.DisplayedRegionAdapters != null && controlDesignerAdapter.DisplayedRegionAdapters.Count > 0)
                            {
                                IFormDocument fragment = document.CreateDocumentFragment(designTimeHtml);

                                // Map region indexes to the elements that host them.
                                Dictionary<int, IFormElement> regionElements = new Dictionary<int, IFormElement>();
                                foreach (IFormElement fragmentElement in fragment.Elements)
                                {
                                    if (fragmentElement.IsElement)
                                    {
                                        // Region hosts are identified by the standard designer
                                        // region attribute, whose value is the region index.
                                        string regionAttribute = fragmentElement.GetAttribute(DesignerRegion.DesignerRegionAttributeName);
                                        int regionIndex;
                                        // Values that are not numbers are ignored. If two elements
                                        // carry the same index, the later one wins.
                                        if (!string.IsNullOrEmpty(regionAttribute) && int.TryParse(regionAttribute, out regionIndex))
                                            regionElements[regionIndex] = fragmentElement;
                                    }
                                }

                                // Render the content of each displayed region into its element.
                                foreach (DesignerRegionAdapter regionAdapter in controlDesignerAdapter.DisplayedRegionAdapters)
                                {
                                    IFormElement regionElement;
                                    // A displayed region with no matching element in the fragment
                                    // is skipped, so its content does not appear.
                                    if (regionElements.TryGetValue(regionAdapter.RegionIndex, out regionElement))
                                    {
                                        StringBuilder regionContent = new StringBuilder();
                                        // Each region's own document is rendered through this same
                                        // method, so regions nested inside region content are also
                                        // filled.
                                        RenderDesignTimeHtml(regionContent, regionAdapter.Document, designerHost, rootDesigner);
                                        string regionHtml = regionContent.ToString().Trim();
                                        if (regionHtml.Length > 0)
                                            fragment.AddFormElementContent(regionHtml, regionElement, FormElementLocation.FirstChild);
                                    }
                                }
                                designTimeHtml = fragment.ToString();
                            }
                            writer.Append(designTimeHtml);
                        }
                        catch (Exception error)
                        {
                            // A control that fails to render adds an inline error block, and the
                            // remaining elements are still written.
                            writer.Append(rootDesigner.GenerateErrorDesignTimeHtml(designerAdapter.Control, null, error.Message));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Supplies the nested surface with a read-only loader for the user control file, plus each
        /// listed host service that the host actually provides. A service the host lacks is left
        /// unregistered, except the dictionary service, which gets a fallback.
        /// </summary>
        private class UserControlFormDesignSurfaceManager : FormDesignSurfaceManager
        {
            private VirtualFile virtualFile;
            private IDesignerHost designerHost;

            internal UserControlFormDesignSurfaceManager(VirtualFile virtualFile, IDesignerHost designerHost)
                : base(null)
            {
                this.virtualFile = virtualFile;
                this.designerHost = designerHost;

                ServiceContainer.AddService(typeof(FormDocumentLoader), new UserControlFormDocumentLoader(virtualFile));

                object oService;
                if ((oService = designerHost.GetService(typeof(IFormDesignerEnvironmentSettings))) != null)
                    ServiceContainer.AddService(typeof(IFormDesignerEnvironmentSettings), oService);

                // When the file has a form view template whose form has a data model, that model
                // is offered to the nested surface through a fixed provider.
                IFormViewTemplate formViewTemplate = AspFormsRuntime.VirtualPathProvider.GetFormViewTemplate(virtualFile);
                if (formViewTemplate != null)
                {
                    EntityDataModel dataModel = formViewTemplate.FormTemplate.Form.DataModel;
                    if (dataModel != null)
                        ServiceContainer.AddService(typeof(IDesignTimeDataModelProvider), new UserControlDesignTimeDataModelProvider(dataModel));
                }

                if ((oService = designerHost.GetService(typeof(System.Windows.Forms.Design.IUIService))) != null)
                    ServiceContainer.AddService(typeof(System.Windows.Forms.Design.IUIService), oService);

                IDictionaryService dictionaryService;
                // The host's dictionary service is reused when it exists, so the anti-recursion
                // set is shared across all nesting levels. Otherwise a private Hashtable-backed
                // service is used.
                if ((dictionaryService = (IDictionaryService)designerHost.GetService(typeof(IDictionaryService))) == null)
                    dictionaryService = new UserControlDictionaryService();
                ServiceContainer.AddService(typeof(IDictionaryService), dictionaryService);

                if ((oService = designerHost.GetService(typeof(IFormDesignerOptionService))) != null)
                    ServiceContainer.AddService(typeof(IFormDesignerOptionService), oService);

                if ((oService = designerHost.GetService(typeof(DesignTimePageBuilder))) != null)
                    ServiceContainer.AddService(typeof(DesignTimePageBuilder), oService);
            }

            protected override DesignSurface CreateDesignSurfaceCore(IServiceProvider parentProvider)
            {
                // Every surface this manager creates is a UserControlFormDesignSurface, so its
                // root component gets the user control document designer.
                return new UserControlFormDesignSurface(parentProvider);
            }
        }

        private class UserControlFormDesignSurface : FormDesignSurface
        {
            internal UserControlFormDesignSurface(IServiceProvider parentProvider) : base(parentProvider) { }

            protected override System.ComponentModel.Design.IDesigner CreateDesigner(System.ComponentModel.IComponent component, bool rootDesigner)
            {
                // Only the root component gets the custom document designer; all other components
                // use the base surface's designers.
                if (rootDesigner)
                    return new UserControlFormDocumentDesigner();
                return base.CreateDesigner(component, rootDesigner);
            }
        }

        /// <summary>
        /// Reads the user control's markup from the virtual file and exposes that file's path.
        /// Writing is refused with NotSupportedException, so the nested surface cannot save back to
        /// the file.
        /// </summary>
        private class UserControlFormDocumentLoader : FormDocumentLoader
        {
            private VirtualFile virtualFile;

            internal UserControlFormDocumentLoader(VirtualFile virtualFile)
            {
                this.virtualFile = virtualFile;
            }

            public override string VirtualPath
            {
                get { return virtualFile.VirtualPath; }
            }

            protected override TextReader GetReader()
            {
                try { return new StreamReader(virtualFile.Open()); }
                catch (Exception ex)
                {
                    Type exType = ex.GetType();
                    // The exception type is compared exactly, so only these two types produce the
                    // "not found" message; every other failure, including subclasses of them, gets
                    // the generic message.
                    if (exType == typeof(DirectoryNotFoundException) || exType == typeof(FileNotFoundException))
                        throw new InvalidOperationException("The file '" + virtualFile.VirtualPath + "' was not found.", ex);
                    throw new InvalidOperationException("Failed to load file '" + virtualFile.VirtualPath + "'.", ex);
                }
            }

            protected override TextWriter GetWriter()
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the model captured from the template no matter which host asks. Requests for an
        /// edit context are refused.
        /// </summary>
        private class UserControlDesignTimeDataModelProvider : IDesignTimeDataModelProvider
        {
            private EntityDataModel dataModel;

            internal UserControlDesignTimeDataModelProvider(EntityDataModel dataModel)
            {
                this.dataModel = dataModel;
            }

            public EntityDataModel GetDataModel(IDesignerHost designerHost)
            {
                return dataModel;
            }

            public IComponentEditContext RequestEditContext(IDesignerHost designerHost, out EntityDataModel dataModel)
            {
                throw new NotSupportedException();
            }
        }

        private class UserControlFormDocumentDesigner : FormDocumentDesigner
        {
            internal UserControlFormDocumentDesigner() { }

            protected override IFormElementDesigner CreateFormElementDesigner(IFormElement element, DesignerRegionAdapter parentRegionAdapter)
            {
                // Returns null for every element, so no per-element designers are created through
                // this override for the nested document.
                return null;
            }
        }

        /// <summary>
        /// A minimal dictionary service whose Hashtable is created on the first SetValue. GetKey
        /// does a linear scan using Equals and returns the first matching key. Lookups on an empty
        /// service return null, and setting a null value removes the key.
        /// </summary>
        private class UserControlDictionaryService : IDictionaryService
        {
            private System.Collections.Hashtable dictionary;

            internal UserControlDictionaryService() { }

            public object GetKey(object value)
            {
                if (dictionary != null && value != null)
                {
                    foreach (System.Collections.DictionaryEntry entry in dictionary)
                    {
                        object currentValue = entry.Value;
                        if (value.Equals(currentValue))
                        {
                            return entry.Key;
                        }
                    }
                }
                return null;
            }

            public object GetValue(object key)
            {
                if (dictionary != null)
                {
                    return dictionary[key];
                }
                return null;
            }

            public void SetValue(object key, object value)
            {
                if (dictionary == null)
                {
                    dictionary = new System.Collections.Hashtable();
                }
                if (value == null)
                {
                    dictionary.Remove(key);
                    return;
                }
                dictionary[key] = value;
            }
        }

        /// <summary>
        /// Provides designer action list support for the <see cref="UserControlDesignerEx"/> class.
        /// </summary>
        private class UserControlActionList : DesignerActionList
        {
            private ControlDesigner parent;

            internal UserControlActionList(ControlDesigner controlDesigner) : base(controlDesigner.Component)
            {
                parent = controlDesigner;
                // AutoShow is false, so the smart-tag panel does not open on its own when the
                // control is added.
                AutoShow = false;
            }

            /// <summary>
            /// Returns the collection of <see cref="DesignerActionItem"/> objects contained in the list.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

                // Add "Refresh" action item.
                DesignerActionMethodItem refreshActionItem = new DesignerActionMethodItem(this, "Refresh",
                    "Refresh", string.Empty, string.Empty);
                // The Refresh item is flagged with the wrapper's safe-item property key.
                refreshActionItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
                actionItems.Add(refreshActionItem);

                return actionItems;
            }

            /// <summary>
            /// Refreshes the control's design-time HTML.
            /// </summary>
            public void Refresh()
            {
                // Recomputes the design-time HTML, which reloads and re-renders the user control
                // file from scratch.
                parent.UpdateDesignTimeHtml();
            }
        }

        /// <summary>
        /// Provides the "Edit" designer action for user controls that have a matching template.
        /// </summary>
        private class EditUserControlActionList : DesignerActionList
        {
            internal EditUserControlActionList(ControlDesigner controlDesigner) : base(controlDesigner.Component)
            {
                // As with the Refresh list, the panel is not opened automatically for this list.
                AutoShow = false;
            }

            /// <summary>
            /// Returns the collection of <see cref="DesignerActionItem"/> objects contained in the list.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

                // Add "Edit" action item.
                DesignerActionMethodItem editActionItem = new DesignerActionMethodItem(this, "Edit",
                    "Edit", string.Empty, string.Empty);
                actionItems.Add(editActionItem);

                return actionItems;
            }

            /// <summary>
            /// Invoked by the "Edit" action item.
            /// </summary>
            public void Edit()
            {
            }
        }
    }
}
