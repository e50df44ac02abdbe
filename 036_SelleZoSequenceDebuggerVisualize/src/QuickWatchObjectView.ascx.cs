/*
 * Evaluates the entered QuickWatch expression and shows the result as an expandable tree, or only
 * validates it and reports the outcome. A lazily created WebVisualizerHost, built from the hidden
 * expression text box, supplies the evaluated object. A DebuggeeObjectViewManager on top of that
 * host turns objects into rows. Evaluate rebinds the tree list, whose events build a one-row root,
 * load children on expansion through a path-keyed cache, and collect visualizer menu data per
 * runtime type; OnPreRender then sends those menus to the browser as JSON. Both buttons report
 * through MessageControl, which the host also receives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatchObjectView : SequenceUserControl
    {
        /// <summary>
        /// Maps a row path to the member list loaded for it; emptied on each root rebind so lists
        /// from an earlier evaluation are not reused.
        /// </summary>
        private Dictionary<string, IEnumerable<DebuggeeObjectView>> dsCache;
        /// <summary>
        /// Holds one context-menu entry per runtime type seen during binding; created on the first
        /// data request and serialized in OnPreRender.
        /// </summary>
        private Dictionary<Type, VisualizerContextMenuProxy> visualizerProxies;
        private WebVisualizerHost host;
        private DebuggeeObjectViewManager viewManager;
        
        /// <summary>
        /// Handlers are attached here, so they are in place whenever the tree list asks for data or
        /// binds items.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            EvaluateButton.Click += OnEvaluateButtonClick;
            ValidateButton.Click += OnValidateButtonClick;

            ObjectViewTreeList.NeedDataSource += OnObjectViewTreeListNeedDataSource;
            ObjectViewTreeList.ItemDataBound += OnObjectViewTreeListItemDataBound;
            ObjectViewTreeList.ChildItemsDataBind += OnObjectViewTreeListChildItemsDataBind;
        }

        protected override void OnPreRender(EventArgs e)
        {
            ScriptManager sm = ScriptManager.GetCurrent(this.Page);
            // The modal-dialog script block is registered only on full page loads, not on partial
            // async postbacks.
            if (!sm.IsInAsyncPostBack)
            {
                sm.RegisterShowModalDialogScriptBlock(this);
            }

            #region Register Controls as ClientSide

            this.RegisterControlOnClient(EvaluateButton);
            this.RegisterControlOnClient(ValidateButton);
            this.RegisterControlOnClient(RadContextMenu1);

            #endregion

            #region Register Visualizers proxies

            // The proxies become a JSON array passed to the client function mergeVisualizers. If
            // serialization throws, the exception is swallowed and no script is registered,
            // leaving the page without visualizer menus for that request.
            if (visualizerProxies != null && visualizerProxies.Count > 0)
            {
                string script = null;
                try
                {
                    JavaScriptSerializer j = new JavaScriptSerializer();                    
                    script = "mergeVisualizers(" + j.Serialize(visualizerProxies.Values.ToList()) + ");";
                }
                catch
                {

                }
                if (!string.IsNullOrEmpty(script))
                {
                    // Register the script
                    ScriptManager.RegisterStartupScript(Page, typeof(Page), "VisualizersScript", script, true);
                }
            }

            #endregion

            // Must call here
            base.OnPreRender(e);
        }

        #region Events
        /// <summary>
        /// Reading Host.DebuggeeObject evaluates the expression; either a success text or the
        /// exception message becomes the shown message, with the tree hidden. Enabling
        /// MessageControl first also makes it visible and lets traces from the evaluation be
        /// stored. Clear drops traces from earlier requests.
        /// </summary>
        private void OnValidateButtonClick(object sender, EventArgs e)
        {
            ObjectViewTreeList.Visible = false;
            MessageControl.Enabled = true;
            MessageControl.Clear();

            try
            {
                object r = this.Host.DebuggeeObject;

                MessageControl.Message = new QuickWatchObjectViewMessage(
                    WebRs.QuickWatchExpressionWasValidatedSuccessfully, 
                    QuickWatchObjectViewMessageType.Information);
            }
            catch (Exception ex)
            {

                MessageControl.Message = new QuickWatchObjectViewMessage(
                    string.Format(WebRs.QuickWatchExpressionWasValidatedWithError, ex.Message), 
                    QuickWatchObjectViewMessageType.Error);
            }
        }
        /// <summary>
        /// Rebind raises NeedDataSource and item binding; any exception during it hides the tree
        /// and shows the formatted error instead.
        /// </summary>
        private void OnEvaluateButtonClick(object sender, EventArgs e)
        {
            ObjectViewTreeList.Visible = true;
            MessageControl.Enabled = true;
            MessageControl.Clear();

            try
            {
                ObjectViewTreeList.Rebind();
            }
            catch (Exception ex)
            {
                ObjectViewTreeList.Visible = false;
                MessageControl.Message = new QuickWatchObjectViewMessage(
                    string.Format(WebRs.QuickWatchExpressionWasEvaluatedWithError, ex.Message),
                    QuickWatchObjectViewMessageType.Error);
            }
        }
        /// <summary>
        /// Resets the child-list cache, so the first expansion after a rebind reads the host's
        /// evaluated object again rather than cached lists.
        /// </summary>
        private void OnObjectViewTreeListNeedDataSource(object sender, TreeListNeedDataSourceEventArgs e)
        {
            if (dsCache != null)
                dsCache = null;
            // Reinitialize the visualizers
            if (this.visualizerProxies == null)
                visualizerProxies = new Dictionary<Type, VisualizerContextMenuProxy>();
            
            ObjectViewTreeList.DataSource = CreateRootDataSource();
        }
        /// <summary>
        /// The parent's Path data key identifies which member list to load.
        /// </summary>
        private void OnObjectViewTreeListChildItemsDataBind(object sender, TreeListChildItemsDataBindEventArgs e)
        {
            string path = e.ParentDataKeyValues["Path"].ToString();
            e.ChildItemsDataSource = CreateChildDataSource(path);
        }
        /// <summary>
        /// A row whose raw value is non-null and whose type has registered visualizers gets the
        /// visualizer button in the value cell (the second cell) and a menu entry for its type. A
        /// row that cannot expand gets the first control of the cell at its nesting level hidden.
        /// </summary>
        private void OnObjectViewTreeListItemDataBound(object sender, TreeListItemDataBoundEventArgs e)
        {
            TreeListDataItem dataItem = e.Item as TreeListDataItem;

            if (dataItem != null)
            {
                DebuggeeObjectView view = (DebuggeeObjectView)dataItem.DataItem;

                object value = view.RawValue;
                Type type = null;
                bool attachVisualizer = false;

                if (value != null)
                {
                    type = value.GetType();

                    IList<WebDebuggerVisualizerInfo> visualizers = WebDebuggerVisualizerFactory.GetVisualizers(type);
                    if (visualizers != null && visualizers.Count > 0)
                    {
                        attachVisualizer = true;
                        AppendVisualizers(value, type, visualizers);
                    }
                }

                QuickWatchObjectViewValueControl valueControl = 
                    (QuickWatchObjectViewValueControl)dataItem.Cells[1].FindControl("ValueControl");

                // Only ever switched on; the value control starts with the button hidden.
                if (attachVisualizer)
                    valueControl.HasVisualizers = attachVisualizer;

                if (!view.CanExpandCollapse)
                {
                    // Hide Colapse/Expand button
                    TableCell cell = dataItem.Cells[dataItem.HierarchyIndex.NestedLevel];
                    if (cell.Controls.Count > 0)
                        cell.Controls[0].Visible = false;
                }                
            }
        }
        #endregion Events

        /// <summary>
        /// The root is a single row named (result) with an empty path, built from the host's object
        /// source.
        /// </summary>
        private object CreateRootDataSource()
        {
            List<DebuggeeObjectView> ds = new List<DebuggeeObjectView>();
            ds.Add(ViewManager.GetMember(this.Host.DebuggeeObjectSource, "", "(result)"));
            return ds;
        }
        /// <summary>
        /// With a cache, parent lists are searched from the nearest ancestor outward. For path
        /// a/b/c it checks the list cached under a/b, then the one under a, for an item whose Path
        /// equals a/b/c, and loads members of that item's raw value. A path with no slash skips the
        /// search and yields null. Without a cache, members are read straight from the host's
        /// evaluated object.
        /// </summary>
        private object CreateChildDataSource(string path)
        {
            IEnumerable<DebuggeeObjectView> ds = null;

            // Search cache if exists
            if (dsCache != null)
            {
                // Start from /<parent-path>
                int i = path.LastIndexOf('/');

                while (i >= 0)
                {
                    // Try to extract parent path
                    string strParentIndex = path.Substring(0, i);

                    // If an ancestor list is found but holds no matching item, the walk continues
                    // with the next ancestor up.
                    IEnumerable<DebuggeeObjectView> cached;
                    if (dsCache.TryGetValue(strParentIndex, out cached))
                    {
                        foreach (var item in cached)
                        {
                            if (item.Path == path)
                            {
                                ds = ViewManager.GetMembers(item.RawValue, path);
                                break;
                            }
                        }
                    }

                    if (ds != null) break;

                    i = strParentIndex.LastIndexOf('/');
                }
            }
            else
            {
                object row = this.Host.DebuggeeObject;

                if (row != null)
                    ds = ViewManager.GetMembers(row, path);
            }

            // Refresh cache with a new value...
            if (ds != null)
            {
                // Each loaded list is stored under its own path so deeper expansions can find
                // their parent item there.
                if (dsCache == null)
                    dsCache = new Dictionary<string, IEnumerable<DebuggeeObjectView>>();

                dsCache[path] = ds;
            }

            return ds;
        }
        /// <summary>
        /// Builds the menu once per runtime type, from the first value of that type seen. Item Ids
        /// are indexes into the visualizer list, so a visualizer returning no dialog options leaves
        /// a gap: with three visualizers and the second returning null, the Ids are 0 and 2. Each
        /// item's Script is the client reference that opens that visualizer's dialog.
        /// </summary>
        private void AppendVisualizers(object value, Type type, IList<WebDebuggerVisualizerInfo> visualizers)
        {
            if (!visualizerProxies.ContainsKey(type))
            {
                VisualizerContextMenuProxy proxy = new VisualizerContextMenuProxy();
                proxy.Type = type.AssemblyQualifiedName;
                proxy.SelectedItemIndex = 0;

                ScriptManager sm = ScriptManager.GetCurrent(this.Page);
                List<VisualizerContextMenuItemProxy> items = new List<VisualizerContextMenuItemProxy>();

                for (int i = 0; i < visualizers.Count; i++)
                {
                    WebDebuggerVisualizerInfo visInfo = visualizers[i];
                    WebDebuggerVisualizerDialogOptions dialogOptions = visInfo.Visualizer.GetModalDialogOptions(value);

                    if (dialogOptions != null)
                    {
                        ShowModalDialogOptions options = CreateModalDialogOptionsFromVisualizerDialogOptions(dialogOptions);
                        string script = sm.GetShowModalDialogReference(options);

                        items.Add(new VisualizerContextMenuItemProxy
                        {
                            Id = i.ToString(CultureInfo.InvariantCulture),
                            Description = visInfo.Description,
                            Script = script
                        });
                    }
                }

                proxy.Items = items;
                visualizerProxies[type] = proxy;
            }
        }
        /// <summary>
        /// Copies geometry and window flags from the visualizer's options, cancels the postback,
        /// and names __VISUALIZERSEXTRADATA as the extra-data control.
        /// </summary>
        private ShowModalDialogOptions CreateModalDialogOptionsFromVisualizerDialogOptions(WebDebuggerVisualizerDialogOptions options)
        {
            ShowModalDialogOptions msdoptions = new ShowModalDialogOptions(this);

            msdoptions.Url = options.Url;
            msdoptions.Width = options.Width;
            msdoptions.Height = options.Height;
            msdoptions.Left = options.Left;
            msdoptions.Top = options.Top;

            msdoptions.Center = options.Center;
            msdoptions.Resizable = options.Resizable;
            msdoptions.Scrollable = options.Scrollable;
            msdoptions.ShowStatusBar = options.ShowStatusBar;

            msdoptions.CancelPostBack = true;

            if (options.QueryString != null)
            {
                foreach (string key in options.QueryString)
                    msdoptions.QueryString[key] = options.QueryString[key];
            }

            msdoptions.ExtraDataControl = "__VISUALIZERSEXTRADATA";

            // Forward specific query string attributes to new window
            foreach (string key in Request.QueryString)
            {
                // Current request values are copied after the visualizer's own query values, so
                // they win on a shared key; vis.e and dtewindow, compared case-insensitively, are
                // never forwarded.
                if (!string.Equals(key, "vis.e", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(key, "dtewindow", StringComparison.OrdinalIgnoreCase))
                    msdoptions.QueryString[key] = Request.QueryString[key];
            }

            return msdoptions;
        }

        /// <summary>
        /// The host is created on first access and reused for the rest of the request.
        /// </summary>
        private WebVisualizerHost Host
        {
            get
            {
                EnsureHost();
                return host;
            }
        }
        /// <summary>
        /// Lazily built on Host, so it shares the host's single evaluation.
        /// </summary>
        private DebuggeeObjectViewManager ViewManager
        {
            get
            {
                if (viewManager == null)
                    viewManager = new DebuggeeObjectViewManager(this.Host);
                return viewManager;
            }
        }

        /// <summary>
        /// Creates <see cref="WebVisualizerHost"/> instance and initialize it with provided expression.
        /// If the host already exists nothing changes.
        /// </summary>
        private void EnsureHost()
        {
            // The expression is read from __EXPRESSIONVALUE at first access, so later changes to
            // the box in the same request do not reach the host. MessageControl, an
            // IVisualizerTrace, is handed to the host as well.
            if (host == null)
            {
                EnsureChildControls();
                // Use Page as IServiceProvider scope for the expression evaluation context
                host = new WebVisualizerHost(__EXPRESSIONVALUE.Text, Context, Page, MessageControl);
            }
        }

        #region Embedded Classes
        /// <summary>
        /// Serialized to JSON in OnPreRender. Type holds the assembly-qualified type name, the same
        /// form used for the visualizer button's CommandName, and SelectedItemIndex starts at 0.
        /// </summary>
        public class VisualizerContextMenuProxy
        {
            public string Type { get; set; }
            public int SelectedItemIndex { get; set; }
            public IList<VisualizerContextMenuItemProxy> Items { get; set; }
        }
        public class VisualizerContextMenuItemProxy
        {
            public string Id { get; set; }
            public string Description { get; set; }
            public string Script { get; set; }
        }
        #endregion
    }
}
