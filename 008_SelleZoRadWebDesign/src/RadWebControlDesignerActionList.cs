/*
 * Builds the design-time smart-tag panel for a skinnable web control, plus a drop-down skin picker
 * for it. GetSortedActionItems collects items in groups: page-level manager controls to add or
 * replace, a Skin property item edited by RadWebControlSkinEditor, and links that open web pages.
 * Subclasses switch these groups on or off through virtual flags. Each chosen action runs through
 * ControlDesigner.InvokeTransactedChange as one designer transaction while a wait cursor shows.
 * Lookups walk the root designer's container and take the first component of a given type, and the
 * root designer and handler action are built once and then cached.
 */
using Microsoft.Win32;
using SelleZo.Rad.Web.UI;
using System;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Web.UI.Design.WebControls;
using System.IO;
using TypeDescriptor = System.ComponentModel.TypeDescriptor;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag item source for one control. Item methods are named by string in
    /// DesignerActionMethodItem and found by name, so renaming a callback silently drops its item.
    /// </summary>
    public class RadWebControlDesignerActionList : DesignerActionList
    {
        #region Fields

        /// <summary>
        /// Kept only for SetPropertyValue, which targets this designer's component rather than the
        /// action list's Component.
        /// </summary>
        private readonly ControlDesigner _designer;
        /// <summary>
        /// Built on first read of AddWebResourceHandlerAction and then reused, so the handler URL
        /// it holds is the one GetHandlerUrl returned at that first read.
        /// </summary>
        private AddHttpHandlerAction _addWebResourceHandlerAction;
        /// <summary>
        /// Filled lazily by RootDesigner; every Find and Add helper goes through it.
        /// </summary>
        private WebFormsRootDesigner _rootDesigner;
        private string _searchString = "";

        #endregion

        #region Constructors

        public RadWebControlDesignerActionList(ControlDesigner designer, IComponent component)
           : base(component)
        {
            _designer = designer;
        }

        #endregion

        #region Properties 

        // these properties need to be overwritten by inheriting classes
        protected virtual string ProductName
        {
            // Empty by default, which leaves the {0} slot of the help and examples URL formats and
            // the learning header text without a product name.
            get { return string.Empty; }
        }

        protected virtual bool EnableLearningCenter
        {
            get { return true; }
        }
        protected virtual bool EnableSkinChooser
        {
            get { return true; }
        }

        protected virtual bool EnableExamples
        {
            get { return true; }
        }

        protected virtual bool EnableAjaxResources
        {
            get { return true; }
        }

        /// <summary>
        /// The {0} slot receives ProductName lower-cased by OpenHelp.
        /// </summary>
        protected virtual string HelpUrlFormatString
        {
            get { return "http://docs.telerik.com/devtools/aspnet-ajax/controls/{0}/overview"; }
        }

        protected virtual string FeedbackPortalUrl
        {
            get { return "http://feedback.telerik.com/Project/108"; }
        }

        protected virtual string CodeLibraryUrl
        {
            get { return "http://www.telerik.com/support/code-library/aspnet-ajax"; }
        }

        /// <summary>
        /// The {0} slot receives ProductName lower-cased by OpenOnlineExamples.
        /// </summary>
        protected virtual string OnlineExamplesFormatString
        {
            get { return "http://demos.telerik.com/aspnet-ajax/{0}/"; }
        }
       
        #endregion

        #region Public interface

        /// <summary>
        /// The Editor attribute makes the smart-tag Skin item open RadWebControlSkinEditor. The
        /// getter casts Component to ISkinnableControl, so reading it on any other component throws
        /// InvalidCastException. There is no setter; the editor writes the skin through a property
        /// descriptor instead.
        /// </summary>
        [Editor(typeof(RadWebControlSkinEditor), typeof(UITypeEditor))]
        public virtual string Skin
        {
            get { return ((ISkinnableControl)Component).Skin; }
        }

        /// <summary>
        /// Fixed group order: ajax resources first, then Skin, then the "Learning" header with
        /// examples, common links and control-specific links. The examples item and both link hooks
        /// appear only when EnableLearningCenter is true.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            if (EnableAjaxResources)
            {
                PopulateAjaxResources(items);
            }

            if (EnableSkinChooser)
            {
                // Binds by name to the Skin property above, so that property must stay public on
                // this list.
                items.Add(new DesignerActionPropertyItem("Skin", "Skin", "Skin", ""));
            }

            if (EnableLearningCenter)
            {
                items.Add(new DesignerActionHeaderItem(String.Format("Online Resources for Rad{0}", ProductName), "Learning"));

                if (EnableExamples)
                {
                    items.Add(new DesignerActionMethodItem(this, "OpenOnlineExamples",
                        String.Format("Examples", ProductName), "Learning", "Open online examples"));
                }

                AddCommonResourceLinks(items);

                AddControlSpecificResourceLinks(items);
            }
            return items;
        }

        /// <summary>
        /// Reads the current page state each time the panel is built, so the offered items follow
        /// whatever managers are on the page right now.
        /// </summary>
        private void PopulateAjaxResources(DesignerActionItemCollection actionItems)
        {
            RadAjaxManager ajaxManager = (RadAjaxManager)FindControlByType(typeof(RadAjaxManager));
            ScriptManager scriptManager = (ScriptManager)FindControlByType(typeof(ScriptManager));
            RadStyleSheetManager styleSheetManager = (RadStyleSheetManager)FindControlByType(typeof(RadStyleSheetManager));

            // The header appears when there is no RadAjaxManager, or when neither a script manager
            // nor a stylesheet manager is present.
            if (ajaxManager == null || (scriptManager == null && styleSheetManager == null))
            {
                actionItems.Add(new DesignerActionHeaderItem("Ajax Resources:", "AjaxResources"));
            }

            RadAjaxManagerProxy ajaxManagerProxy = (RadAjaxManagerProxy)FindControlByType(typeof(RadAjaxManagerProxy));

            // Adding a manager is offered only when the root is a Page. An existing
            // RadAjaxManagerProxy also suppresses the offer.
            if (RootDesigner.Component is Page && ajaxManager == null && ajaxManagerProxy == null)
            {
                actionItems.Add(new DesignerActionMethodItem(this, "AddAjaxManager", "Add RadAjaxManager...", "AjaxResources", true));
            }
            if (RootDesigner.Component is Page && scriptManager == null)
            {
                actionItems.Add(new DesignerActionMethodItem(this, "AddRadScriptManager", "Add RadScriptManager", "AjaxResources", true));
            }
            // FindControlByType matches subclasses, so scriptManager may already be a
            // RadScriptManager; only a manager of another type is offered for replacement.
            if (scriptManager != null && !(scriptManager is RadScriptManager))
            {
                actionItems.Add(new DesignerActionMethodItem(this, "ReplaceScriptManager", "Replace ScriptManager with RadScriptManager", "AjaxResources", true));
            }

            if (RootDesigner.Component is Page && IsStyleSheetManagerMissing())
            {
                actionItems.Add(new DesignerActionMethodItem(this, "AddStyleSheetManager", "Add RadStyleSheetManager", "AjaxResources", true));
            }

            // With no script manager on a Page, both the RadScriptManager and the plain
            // ScriptManager items are listed, and the user picks one.
            if (RootDesigner.Component is Page && scriptManager == null)
            {
                actionItems.Add(new DesignerActionMethodItem(this, "AddScriptManager", "Add ScriptManager", "AjaxResources", true));               
            }
        }

        /// <summary>
        /// Overridable so derived lists can change or drop the three shared links; all of them go
        /// under the "Learning" category.
        /// </summary>
        protected virtual void AddCommonResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenHelp", "Documentation", "Learning", "Open online documentation"));

            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenCodeLibrary", "Code library", "Learning", "Open online code library projects"));

            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenFeedbackPortal", "Feedback portal", "Learning", "Open feedback portal"));
        }

        /// <summary>
        /// Empty hook that runs last in the learning group, so any items added here follow the
        /// common links.
        /// </summary>
        protected virtual void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {

        }

        // helper for action callbacks
        protected void DoTransactedChange(TransactedChangeCallback callback, string description)
        {
            // Passes a null context, which the callbacks in this class ignore.
            DoTransactedChange(callback, description, null);
        }

        /// <summary>
        /// The finally block restores the previous cursor even when the callback throws. The
        /// context argument is handed straight to the callback.
        /// </summary>
        protected void DoTransactedChange(TransactedChangeCallback callback, string description, object context)
        {
            Cursor oldCursor = Cursor.Current;
			try
            {
                Cursor.Current = Cursors.WaitCursor;
                ControlDesigner.InvokeTransactedChange(Component, callback, context, description);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        #region AddRadScriptManager

        /// <summary>
        /// Re-checks before acting because the panel may have been built before another manager was
        /// added.
        /// </summary>
        protected virtual void AddRadScriptManager()
        {
            if (IsScriptManagerMissing())
            {
                DoTransactedChange(AddRadScriptManagerCallback, "AddRadScriptManager");
            }
        }

        /// <summary>
        /// Adds the manager at the front of the document, then registers the web resource handler
        /// if it is not yet registered. Returning true commits the transaction.
        /// </summary>
        protected bool AddRadScriptManagerCallback(object context)
        {            
            AddRadScriptManagerToDocument(new RadScriptManager());

            AddHttpHandler(AddWebResourceHandlerAction);
            return true;
        }
        #endregion

        #region AddAjaxManager

        protected virtual void AddAjaxManager()
        {
            if (IsAjaxManagerMissing())
            {
                DoTransactedChange(AddAjaxManagerCallback, "AddAjaxManager");
            }
        }

        protected bool AddAjaxManagerCallback(object context)
        {            
            // ControlLocation.First puts the manager ahead of all other controls in the document.
            RootDesigner.AddControlToDocument(new RadAjaxManager(), null, ControlLocation.First);
            
            return true;
        }
        #endregion

        #region AddScriptManager

        protected virtual void AddScriptManager()
        {
            if (IsScriptManagerMissing())
            {
                DoTransactedChange(AddScriptManagerCallback, "AddScriptManager");
            }
        }

        protected bool AddScriptManagerCallback(object context)
        {
            RootDesigner.AddControlToDocument(new System.Web.UI.ScriptManager(), null, ControlLocation.First);

            return true;
        }

        #endregion

        #region ReplaceScriptManager

        /// <summary>
        /// Guards with the same test that decided whether to list the item, so a stale panel does
        /// nothing once a RadScriptManager already exists.
        /// </summary>
        protected virtual void ReplaceScriptManager()
        {
            ScriptManager scriptManager = FindScriptManager();
            if (scriptManager != null && !(scriptManager is RadScriptManager))
            {
                DoTransactedChange(ReplaceScriptManagerCallback, "ReplaceScriptManager");
            }
        }

        /// <summary>
        /// Removes the old manager from the document first and only then reads its properties, so
        /// the object stays readable after removal. ID is among the copied properties, so code that
        /// refers to the manager by ID keeps working.
        /// </summary>
        protected bool ReplaceScriptManagerCallback(object context)
        {
            ScriptManager scriptManager = FindScriptManager();
           
            RootDesigner.RemoveControlFromDocument(scriptManager);

            RadScriptManager newScriptManager = new RadScriptManager();

            newScriptManager.AllowCustomErrorsRedirect = scriptManager.AllowCustomErrorsRedirect;
            newScriptManager.AppRelativeTemplateSourceDirectory = scriptManager.AppRelativeTemplateSourceDirectory;
            newScriptManager.AsyncPostBackErrorMessage = scriptManager.AsyncPostBackErrorMessage;
            newScriptManager.AsyncPostBackTimeout = scriptManager.AsyncPostBackTimeout;
            newScriptManager.EnablePageMethods = scriptManager.EnablePageMethods;
            newScriptManager.EnablePartialRendering = scriptManager.EnablePartialRendering;
            newScriptManager.EnableScriptGlobalization = scriptManager.EnableScriptGlobalization;
            newScriptManager.EnableScriptLocalization = scriptManager.EnableScriptLocalization;
            newScriptManager.EnableTheming = scriptManager.EnableTheming;
            newScriptManager.EnableViewState = scriptManager.EnableViewState;
            newScriptManager.ID = scriptManager.ID;
            newScriptManager.LoadScriptsBeforeUI = scriptManager.LoadScriptsBeforeUI;
            newScriptManager.ScriptMode = scriptManager.ScriptMode;
            newScriptManager.ScriptPath = scriptManager.ScriptPath;
            newScriptManager.SkinID = scriptManager.SkinID;
            newScriptManager.SupportsPartialRendering = scriptManager.SupportsPartialRendering;

            // Walking backwards lets RemoveAt run without shifting entries that haven't been
            // visited yet. Each entry is inserted at the front, so the new manager keeps the
            // original order.
            for (int i = scriptManager.Scripts.Count - 1; i >= 0; i--)
            {
                // Example with [A, B, A2], where A2 has the same Name, Assembly and Path as A: i=2
                // inserts A2 giving [A2], i=1 gives [B, A2], and at i=0 A matches A2 and is
                // dropped, leaving [B, A2].
                ScriptReference scriptReference = scriptManager.Scripts[i];
                scriptManager.Scripts.RemoveAt(i);
                if (!FindExistingReference(scriptReference, newScriptManager))
                {
                    newScriptManager.Scripts.Insert(0, scriptReference);
                }
            }

            // Services move the same way, without duplicate filtering, and also keep their
            // order.
            for (int i = scriptManager.Services.Count - 1; i >= 0; i--)
            {
                ServiceReference serviceReference = scriptManager.Services[i];
                scriptManager.Services.RemoveAt(i);
                newScriptManager.Services.Insert(0, serviceReference);
            }

            // Inserted at ControlLocation.First, the same place a fresh RadScriptManager would go.
            AddRadScriptManagerToDocument(newScriptManager);
            AddHttpHandler(AddWebResourceHandlerAction);

            return true;
        }

        /// <summary>
        /// Two references count as equal only when all three fields match under string ==, so two
        /// null fields compare equal.
        /// </summary>
        private bool FindExistingReference(ScriptReference scriptReference, RadScriptManager radScriptManager)
        {
            foreach (ScriptReference existingReference in radScriptManager.Scripts)
            {
                if ((existingReference.Name == scriptReference.Name) && (existingReference.Assembly == scriptReference.Assembly) && (existingReference.Path == scriptReference.Path))
                    return true;
            }
            return false;
        }

        private void AddRadScriptManagerToDocument(RadScriptManager radScriptManager)
        {
            RootDesigner.AddControlToDocument(radScriptManager, null, ControlLocation.First);
        }

        #endregion

        #region HandlerRegistration

        /// <summary>
        /// The first read calls GetHandlerUrl, which looks for a RadScriptManager on the page; if
        /// none exists at that moment, the cached action holds an empty URL.
        /// </summary>
        protected AddHttpHandlerAction AddWebResourceHandlerAction
        {
            get
            {
                if (_addWebResourceHandlerAction == null)
                {
                    _addWebResourceHandlerAction = CreateAddHttpHandlerAction(GetHandlerUrl(), typeof(WebResource));
                }
                return _addWebResourceHandlerAction;
            }
        }

        private AddHttpHandlerAction CreateAddHttpHandlerAction(string handlerUrl, Type handlerType)
        {
            return new AddHttpHandlerAction(Component, handlerUrl, handlerType);
        }
       
        /// <summary>
        /// Returns an empty string without a RadScriptManager. Otherwise it returns that manager's
        /// HttpHandlerUrl with a leading "~/" removed, for example "~/a.axd" becomes "a.axd".
        /// </summary>
        protected virtual string GetHandlerUrl()
        {
            RadScriptManager radScriptManager = (RadScriptManager)FindControlByType(typeof(RadScriptManager));
            string imageGeneratorHandlerUrl = string.Empty;
            if (radScriptManager != null)
            {
                imageGeneratorHandlerUrl = MakePathApplicationRelative(radScriptManager.HttpHandlerUrl);
            }
            return imageGeneratorHandlerUrl;
        }

        /// <summary>
        /// Checking HandlerExists first keeps repeated replace or add actions from registering the
        /// handler twice.
        /// </summary>
        protected void AddHttpHandler(AddHttpHandlerAction addHttpHandlerAction)
        {
            if (!addHttpHandlerAction.HandlerExists)
            {
                addHttpHandlerAction.AddHttpHandler();
            }
        }

        #endregion

        #region AddStyleSheetManager

        protected virtual void AddStyleSheetManager()
        {
            if (IsStyleSheetManagerMissing())
            {
                DoTransactedChange(AddStyleSheetManagerCallback, "AddStyleSheetManager");
            }
        }

        protected bool AddStyleSheetManagerCallback(object context)
        {
            RootDesigner.AddControlToDocument(new RadStyleSheetManager(), null, ControlLocation.First);
            
            return true;

        }        
        #endregion

        #region Helper methods

        /// <summary>
        /// Returns the first component assignable to ScriptManager, subclasses included, or null.
        /// </summary>
        private ScriptManager FindScriptManager()
        {
            return (ScriptManager) FindControlByType(typeof (ScriptManager));
        }

        private bool IsScriptManagerMissing()
        {
            return !ControlTypeInstanceExists(typeof(ScriptManager));
        }

        private bool IsStyleSheetManagerMissing()
        {
            return !ControlTypeInstanceExists(typeof(RadStyleSheetManager));
        }

        private bool IsAjaxManagerMissing()
        {
            return !ControlTypeInstanceExists(typeof(RadAjaxManager));
        }

        /// <summary>
        /// Scans every component sited in the root designer's container, in container order, and
        /// returns the first instance of t or of any subclass, or null when none match. All the
        /// Is...Missing checks rely on this first-match rule.
        /// </summary>
        private object FindControlByType(Type t)
        {
            foreach (IComponent component in RootDesigner.Component.Site.Container.Components)
            {
                if (t.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        private bool ControlTypeInstanceExists(Type t)
        {
            return FindControlByType(t) != null;
        }

        #endregion

        #region Learning center actions

        #region Learning center actions callbacks

        /// <summary>
        /// ProductName is lower-cased before it fills the {0} slot of the format.
        /// </summary>
        protected virtual void OpenOnlineExamples()
        {
            OpenResource(String.Format(OnlineExamplesFormatString, ProductName.ToLower()), "Open Online Examples");
        }

        protected virtual void OpenHelp()
        {
            OpenResource(String.Format(HelpUrlFormatString, ProductName.ToLower()), "Open Help");
        }

        protected virtual void OpenFeedbackPortal()
        {
            OpenResource(FeedbackPortalUrl, "Open Feedback Portal");
        }

        protected virtual void OpenCodeLibrary()
        {
            OpenResource(CodeLibraryUrl, "Open Code Library");
        }

        #endregion



        #endregion

        #region Search methods (Help links actions)
        
        /// <summary>
        /// The getter returns the stored text, which starts as "" and is never null unless null is
        /// assigned.
        /// </summary>
        public virtual string SearchString
        {
            get 
            {
                if (_searchString != "")
                    return _searchString;
                else
                    return "";
            }

            set 
            {
                Cursor oldCursor = Cursor.Current;
			    try
                {
                    Cursor.Current = Cursors.WaitCursor;
                }
                finally
                {
                    Cursor.Current = oldCursor;
                    // The value is stored inside finally, so it is kept even if switching the
                    // cursor throws.
                    _searchString = value;
                }
                
            }
        }

        /// <summary>
        /// Works the same way as DoTransactedChange, but calls InvokeTransactedChange directly with
        /// OpenSearchCallback and a null context.
        /// </summary>
        protected virtual void OpenSearch()
        {
            Cursor oldCursor = Cursor.Current;
			try
            {
                Cursor.Current = Cursors.WaitCursor;
                ControlDesigner.InvokeTransactedChange(Component,
                                                       OpenSearchCallback,
                                                       null,
                                                       "OpenSearch");
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }


        protected virtual void OpenSupportCenter()
        {
            OpenResource("http://www.telerik.com/support/", "Open Support Center");
        }

        #endregion

        #region Open link

        /// <summary>
        /// Process.Start with a URL hands it to the shell to open in the default handler. Returning
        /// true lets the enclosing transaction commit.
        /// </summary>
        protected virtual bool OpenLink(string url)
        {
            Process.Start(url);
            return true;
        }

        /// <summary>
        /// The lambda captures url and ignores the context; description becomes the transaction's
        /// name.
        /// </summary>
        protected void OpenResource(string url, string description = "Open Resource")
        {
            DoTransactedChange(context =>
                                                   {
                                                       return OpenLink(url);
                                                   }
                                               , description);
        }

        protected virtual bool OpenSearchCallback(object context)
        {
            // SearchString fills the q parameter of the query string.
            string searchUrl = String.Format("http://www.telerik.com/search.aspx?start=0&client=telerik&q={0}", SearchString);
            return OpenLink(searchUrl);
        }

        protected virtual bool SkinCallback(object context)
        {
            // Sets the value through the interface's property descriptor rather than directly;
            // context carries the new skin value.
            TypeDescriptor.GetProperties(typeof(ISkinnableControl))["Skin"].SetValue(Component, context);
            return true;
        }

        #endregion

        /// <summary>
        /// Resolved once through IDesignerHost as the designer of the host's root component. The
        /// cast throws InvalidCastException if that designer is not a WebFormsRootDesigner.
        /// </summary>
        protected WebFormsRootDesigner RootDesigner
        {
            get
            {
                if (_rootDesigner == null)
                {
                    IDesignerHost idh = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
                    _rootDesigner = (WebFormsRootDesigner)idh.GetDesigner(idh.RootComponent);
                }
                return _rootDesigner;
            }
        }

        /// <summary>
        /// Appends in source order, so items already in the target stay ahead of them; the script
        /// manager list uses this to put its handler item first.
        /// </summary>
        public virtual void CopyActionItemsTo(
            DesignerActionItemCollection sourceCollection, DesignerActionItemCollection targetCollection)
        {
            foreach (DesignerActionItem item in sourceCollection)
            {
                targetCollection.Add(item);
            }
        }

        /// <summary>
        /// Strips only a leading "~/", so "~/x.axd" becomes "x.axd" while "/x.axd" and "~x.axd" are
        /// returned unchanged.
        /// </summary>
        protected static string MakePathApplicationRelative(string path)
        {
            if (path.StartsWith("~/"))
            {
                path = path.Substring(2);
            }
            return path;
        }

        protected void SetPropertyValue(string propertyName, object value)
        {
            DesignTimeHelper.SetPropertyValue(_designer.Component, propertyName, value);
        }
       
        #endregion

     
    }

    #region RadWebControlSkinEditor Class
    /// <summary>
    /// Drop-down editor that shows embedded skins with preview images in a ListView. EditValue
    /// opens the list, and the click handler writes the chosen skin to the component and closes the
    /// drop-down.
    /// </summary>
    public class RadWebControlSkinEditor : UITypeEditor
    {
        /// <summary>
        /// Orders skins alphabetically by name using the culture-sensitive string.Compare.
        /// </summary>
        internal class EmbeddedSkinAttributeComparer : Comparer<EmbeddedSkinAttribute>
        {
            public override int Compare(EmbeddedSkinAttribute x, EmbeddedSkinAttribute y)
            {
                return string.Compare(x.Skin, y.Skin);
            }
        }

        /// <summary>
        /// Set by EditValue and read by ListView1_Click; these fields carry state between the two
        /// calls.
        /// </summary>
        internal System.Windows.Forms.Design.IWindowsFormsEditorService editorService;
        internal System.ComponentModel.IComponent component;
        internal const string SkinsAssemblyImageKey = "TelerikSkinsAssemblyImageKey";
        internal const string SkinsAssemblyMessage = "No skins assembly found. To use the built-in skins, please add a reference to SelleZo.Rad.Web.UI.Skins.dll or copy it to the bin folder of your application and reload the solution in Visual Studio.";
        internal const string SkinsAssemblyImageResource = "SelleZo.Rad.Web.Design.Common.Resources.Skins.gif";

        public RadWebControlSkinEditor()
        {
        }

        /// <summary>
        /// The target is the selection service's primary selection, or the action list's component
        /// when the smart tag drives the edit. Skin attributes come from SkinRegistrar for
        /// ISkinnableControl; otherwise they come from the type, falling back to its direct base
        /// type only when the type has none. No drop-down opens when no skins are found.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            component = GetComponent(provider);

            if (component == null)
            {
                component = ((DesignerActionList)context.Instance).Component;
            }
            editorService = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            List<EmbeddedSkinAttribute> skinAttributes = null;
            if (component is ISkinnableControl)
            {
                skinAttributes = new List<EmbeddedSkinAttribute>(SkinRegistrar.GetAllEmbeddedSkinAttributes(component.GetType()));
            }
            else
            {
                EmbeddedSkinAttribute[] attrs = (EmbeddedSkinAttribute[])component.GetType().GetCustomAttributes(typeof(EmbeddedSkinAttribute), false);
                if (attrs.Length == 0 && component.GetType().BaseType != null)
                {
                    attrs = (EmbeddedSkinAttribute[])component.GetType().BaseType.GetCustomAttributes(typeof(EmbeddedSkinAttribute), false);
                }
                skinAttributes = new List<EmbeddedSkinAttribute>(attrs);
            }
            skinAttributes.Sort(new EmbeddedSkinAttributeComparer());
            if (skinAttributes.Count > 0)
            {
                System.Windows.Forms.ListView lv = new System.Windows.Forms.ListView();
                lv.Size = new System.Drawing.Size(300, 450);
                lv.MultiSelect = false;
                lv.BorderStyle = System.Windows.Forms.BorderStyle.None;
                ImageList imgList = new ImageList();
                imgList.ColorDepth = ColorDepth.Depth24Bit;
                lv.LargeImageList = imgList;
                lv.HotTracking = true;
                lv.Click += new EventHandler(ListView1_Click);
                // The first preview actually loaded sets ImageList.ImageSize, capped at 256 on
                // each side; for example a 300x120 image gives 256x120. Every later image is then
                // shown at that size.
                bool firstImage = false;
                // Tracks names already listed, so a skin declared by several attributes shows only
                // once.
                HashSet<string> addedSkins = new HashSet<string>();
                foreach (EmbeddedSkinAttribute skin in skinAttributes)
                {
                    string sName = skin.Skin;
                    string controlName = skin.ShortControlName;

                    // Example: skin "Black" on control "Grid" looks for
                    // "SelleZo.Rad.Web.UI.Skins.Black.Grid.Black.gif". If that isn't found, the
                    // ".png" name is tried.
                    string gifImageResourcename = string.Format("SelleZo.Rad.Web.UI.Skins.{0}.{1}.{0}.gif", sName, controlName);

                    Assembly skinAssembly = skin.Type.Assembly;
                    List<string> skinAssemblyResources = new List<string>(skinAssembly.GetManifestResourceNames());

                    if (skinAssemblyResources.IndexOf(gifImageResourcename) == -1)
                    {
                        gifImageResourcename = string.Format("SelleZo.Rad.Web.UI.Skins.{0}.{1}.{0}.png", sName, controlName);
                    }

                    // A skin is skipped when its name equals one excluded literal, when it is
                    // already listed, or when neither its .gif nor its .png preview exists in its
                    // assembly.
                    if (sName != "Sitefinity" && !addedSkins.Contains(sName) && skinAssemblyResources.IndexOf(gifImageResourcename) != -1)
                    {
                        System.Drawing.Image gifImage = System.Drawing.Image.FromStream(skinAssembly.GetManifestResourceStream(gifImageResourcename));

                        if (!firstImage)
                        {
                            int height = gifImage.Size.Height <= 256 ? gifImage.Size.Height : 256;
                            int width = gifImage.Size.Width <= 256 ? gifImage.Size.Width : 256;

                            imgList.ImageSize = new Size(width, height);
                            firstImage = true;
                        }
                        addedSkins.Add(sName);

                        imgList.Images.Add(sName, gifImage);

                        lv.Items.Add(new System.Windows.Forms.ListViewItem(sName, sName));
                    }
                }

                // With exactly one skin listed, adds a second item holding the skins-assembly
                // message and an image from this assembly. The click handler ignores that item by
                // its image key.
                if (lv.Items.Count == 1)
                {
                    using (Stream targetStream = this.GetType().Assembly.GetManifestResourceStream(SkinsAssemblyImageResource))
                    {
                        System.Drawing.Image skinsAssemblyImage = System.Drawing.Image.FromStream(targetStream);
                        imgList.Images.Add(SkinsAssemblyImageKey, skinsAssemblyImage);
                    }

                    lv.Items.Add(new System.Windows.Forms.ListViewItem(SkinsAssemblyMessage, SkinsAssemblyImageKey));
                    lv.Items[1].ToolTipText = SkinsAssemblyMessage;
                }

                // DropDownControl blocks until the drop-down closes, which ListView1_Click
                // triggers.
                editorService.DropDownControl(lv);

                if (component is ISkinnableControl && lv.Items[((ISkinnableControl)component).Skin] != null)
                {
                    lv.Items[((ISkinnableControl)component).Skin].Selected = true;
                }
            }

            // base.EditValue hands back the original value; the new skin has already been written
            // by the click handler through a property descriptor.
            return base.EditValue(context, provider, value);

        }
        /// <summary>
        /// Applies the clicked item's text as the skin unless it is the message item. In either
        /// case it closes the drop-down, which ends the blocking DropDownControl call.
        /// </summary>
        private void ListView1_Click(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.ListView)sender).SelectedItems.Count > 0 && ((System.Windows.Forms.ListView)sender).SelectedItems[0].ImageKey != SkinsAssemblyImageKey)
            {
                TypeDescriptor.GetProperties(typeof(ISkinnableControl))["Skin"].SetValue(component, ((System.Windows.Forms.ListView)sender).SelectedItems[0].Text);
            }

            if (editorService != null)
            {
                editorService.CloseDropDown();
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Throws NullReferenceException when the provider has no ISelectionService.
        /// PrimarySelection may be null, and EditValue then falls back to the action list's
        /// component.
        /// </summary>
        internal static System.ComponentModel.IComponent GetComponent(System.IServiceProvider serviceProvider)
        {
            return (System.ComponentModel.IComponent)((System.ComponentModel.Design.ISelectionService)serviceProvider.GetService(typeof(System.ComponentModel.Design.ISelectionService))).PrimarySelection;
        }
    }
    #endregion
}
