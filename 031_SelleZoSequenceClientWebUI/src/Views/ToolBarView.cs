/*
 * Renders a server-side toolbar whose buttons come from a command model, and keeps it across
 * postbacks by rebuilding empty items from a count stored in view state. On the first pre-render,
 * or after Invalidate, an adapter chosen by the page's Rad controls version walks the model
 * toolbar and turns each supported command into a ToolBarItem. Invoke commands post back by
 * command name, window and script commands run client script, and dialog commands get a modal
 * window from the concrete adapter. A click reaches OnToolBarItemCommand, which sets the model's
 * CommandId and executes its Command.
 */
using System.Web.Script.Serialization;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Client.ViewModels;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Client.Web.UI.Controls;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.UI.Commands;
    using SelleZo.Sequence.Web.Utility;
    using ToolBar = SelleZo.Sequence.Client.Web.UI.Controls.ToolBar;
    using ToolBarItem = SelleZo.Sequence.Client.Web.UI.Controls.ToolBarItem;

    public partial class ToolBarView : System.Web.UI.Control, INamingContainer, IToolBarUIView
    {
        /// <summary>
        /// Inner toolbar; this class only forwards Invalidate to it, and only when it is non-null.
        /// </summary>
        private ToolBarViewToolBar toolBar;
        private ToolBarViewModel model;

        public ToolBarView()
        {
        }

        public object DataContext
        {
            get 
            { 
                return model;
            }
            set
            {
                // A null value passes the cast and clears the model; a non-null value of any other
                // type throws InvalidCastException.
                model = (ToolBarViewModel)value;
            }
        }

        /// <summary>
        /// Makes the toolbar rebuild its items from the model at the next pre-render; before the
        /// toolbar exists there is nothing to reset.
        /// </summary>
        public void Invalidate()
        {
            if (toolBar != null)
            {
                toolBar.Invalidate();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Building children during load means the toolbar and its recreated items exist when
            // postback events are raised after load.
            EnsureChildControls();
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            var page = Page;
            // Shows exactly one window manager, using the same version test the inner toolbar uses
            // to pick its adapter, so dialogs open through the manager that adapter was given.
            if (page != null && page.GetRadControlsVersion() == 8)
            {
                this.windowManager.Visible = false;
                this.windowManager8.Visible = true;
            }
            else
            {
                this.windowManager8.Visible = false;
                this.windowManager.Visible = true;
            }
            base.OnPreRender(e);
        }

        private partial class ToolBarViewToolBar : ToolBar
        {
            private ToolBarViewModel model;
            private ToolBarView owner;

            public ToolBarViewToolBar(ToolBarViewModel model, ToolBarView owner)
            {
                // The model and owner are fixed at construction; the owner supplies the window
                // managers handed to the adapters.
                this.model = model;
                this.owner = owner;
            }

            private string ImagesLocaltion
            {
                get
                {
                    // CreateToolBarItem appends the model's image name to this base, e.g. image
                    // "save.png" gives ThemePath + "WorkflowExplorer/ToolBar/Images/save.png".
                    return PathUtil.ThemePath + "WorkflowExplorer/ToolBar/Images/";
                }
            }

            private bool IsRightToLeft
            {
                get
                {
                    return GlobalizationInfo.Current.IsRightToLeft;
                }
            }

            private string ToolBarId
            {
                get
                {
                    // Model toolbar id kept in view state; ProcessToolBar sets it, and it stays
                    // null when there is no model toolbar.
                    return this.ViewState.Get<string>("ToolBarId");
                }
                set
                {
                    this.ViewState.Set("ToolBarId", value);
                }
            }

            private int ItemsCount
            {
                get
                {
                    // Number of items built from the model, kept in view state so
                    // CreateChildControls can recreate that many items on postback; 0 means none.
                    return this.ViewState.Get<int>("ItemsCount");
                }
                set
                {
                    this.ViewState.Set("ItemsCount", value);
                }
            }

            private bool IsInitialized
            {
                get
                {
                    // True once the adapter has built the items, so later postbacks reuse the
                    // restored items instead of reading the model again.
                    return this.ViewState.Get<bool>("IsInitialized");
                }
                set
                {
                    this.ViewState.Set("IsInitialized", value);
                }
            }

            internal void Invalidate()
            {
                // Clearing these values makes the next EnsureChildControls recreate no items and
                // the next OnPreRender build them from the model again.
                if (ChildControlsCreated)
                {
                    IsInitialized = false;
                    ItemsCount = 0;
                    ChildControlsCreated = false;
                }
            }

            protected override void OnLoad(EventArgs e)
            {
                EnsureChildControls();
                base.OnLoad(e);
            }

            /// <summary>
            /// Recreates ItemsCount empty items with the IDs ti0 to ti(n-1) that the adapter
            /// assigned, so restored view state and postback commands reach the matching item; e.g.
            /// ItemsCount 3 gives ti0, ti1 and ti2. With a count of 0 the existing Items are left
            /// as they are.
            /// </summary>
            protected override void CreateChildControls()
            {
                // Visible is reset here and worked out again in OnPreRender from the final item
                // count.
                Visible = true;
                if (ItemsCount > 0)
                {
                    var items = Items;
                    items.Clear();
                    for (int i = 0; i < ItemsCount; i++)
                    {
                        var item = new ToolBarItem()
                        {
                            ID = "ti" + i.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)
                        };
                        items.Add(item);
                    }
                }
            }

            protected override void OnPreRender(EventArgs e)
            {
                EnsureChildControls();
                ToolBarAdapter toolBarAdapter = null;
                var page = Page;
                // Same version test as the owner's OnPreRender, so the adapter gets the window
                // manager that stays visible.
                if (page != null && page.GetRadControlsVersion() == 8)
                    toolBarAdapter = new ToolBarAdapter8(this, model.ToolBar, owner.windowManager8);
                else
                    toolBarAdapter = new ToolBarAdapter7(this, model.ToolBar, owner.windowManager);

                // Builds from the model only on first render or after Invalidate; otherwise the
                // items come from the recreated items and their view state.
                if (!IsInitialized)
                {
                    toolBarAdapter.ProcessToolBar();
                    IsInitialized = true;
                }

                // A toolbar with no items renders nothing.
                Visible = Items.Count > 0;

                base.OnPreRender(e);
            }

            protected override void RenderContents(HtmlTextWriter writer)
            {
                var items = Items;
                // A separator image goes between items and never before the first, e.g. three
                // items render as item, separator, item, separator, item.
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0)
                    {
                        writer.Write("<span class=\"weToolBarSeparator\"><img src=\"" + PathUtil.ThemePath + "WorkflowExplorer/ToolBar/Images/ToolbarSeparator.png\" alt=\"\" /></span>");
                    }
                    var item = items[i];
                    var itemCssClass = item.CssClass;
                    // Adds the shared weToolBarItem class after any class the item already has,
                    // e.g. "save" becomes "save weToolBarItem".
                    if (!string.IsNullOrEmpty(itemCssClass))
                    {
                        itemCssClass += " weToolBarItem";
                    }
                    else
                    {
                        itemCssClass = "weToolBarItem";
                    }
                    item.CssClass = itemCssClass;
                    item.RenderControl(writer);
                }
            }

            protected override void Render(HtmlTextWriter writer)
            {
                // The container class is chosen at render time from the current culture's text
                // direction.
                if (GlobalizationInfo.Current.IsRightToLeft)
                {
                    CssClass = "weToolBarContainer weToolBarContainerRtl";
                }
                else
                {
                    CssClass = "weToolBarContainer";
                }
                base.Render(writer);
            }

            /// <summary>
            /// Base handling runs first. A non-empty command name, which comes from an
            /// InvokeCommand id, is then stored on the model and its Command executed with a null
            /// parameter. Items with no command name do nothing here.
            /// </summary>
            protected override void OnToolBarItemCommand(object sender, CommandEventArgs e)
            {
                base.OnToolBarItemCommand(sender, e);
                if (model != null)
                {
                    var commandName = e.CommandName;
                    if (!string.IsNullOrEmpty(commandName))
                    {
                        model.CommandId = commandName;
                        model.Command.Execute(null);
                    }
                }
            }

            /// <summary>
            /// Builds the owner's items from the model toolbar; subclasses supply only the
            /// modal-window wiring for dialog commands.
            /// </summary>
            private abstract class ToolBarAdapter
            {
                private ToolBarViewToolBar owner;

                private SelleZo.Sequence.UI.Commands.ToolBar toolBar;

                private Dictionary<string, string> cachedScriptLibraryNames;

                /// <summary>
                /// Encodes values as JavaScript literals, so URLs, window names, features and
                /// parameters placed in click script are quoted and escaped.
                /// </summary>
                private static JavaScriptSerializer serializer = new JavaScriptSerializer();

                internal ToolBarAdapter(ToolBarViewToolBar owner, SelleZo.Sequence.UI.Commands.ToolBar toolBar)
                {
                    this.owner = owner;
                    this.toolBar = toolBar;
                }

                /// <summary>
                /// Old items and state are cleared first, so a null model toolbar leaves an empty
                /// toolbar with ItemsCount 0 and ToolBarId null. Afterwards ItemsCount records how
                /// many items to recreate on postback.
                /// </summary>
                internal virtual void ProcessToolBar()
                {
                    var items = this.owner.Items;
                    items.Clear();
                    this.owner.ItemsCount = 0;
                    this.owner.ToolBarId = null;

                    if (toolBar == null)
                        return;                    

                    ProcessItems(items);

                    this.owner.ItemsCount = this.owner.Items.Count;
                    this.owner.ToolBarId = toolBar.Id;
                }

                /// <summary>
                /// The index grows only when an item is created, so IDs have no gaps: model items
                /// [invoke, unsupported, script] get ti0 and ti1, which is what CreateChildControls
                /// recreates from a count of 2.
                /// </summary>
                private void ProcessItems(ToolBarItemCollection items)
                {
                    int index = 0;
                    foreach (var item in toolBar.Items)
                    {
                        if (CreateToolBarItem(items, item, index))
                            index++;
                    }
                }

                /// <summary>
                /// Each supported command type adds a new item and sets its ID and click behavior;
                /// any other command type, or a null command, adds nothing and returns false.
                /// </summary>
                private bool CreateToolBarItem(ToolBarItemCollection items, SelleZo.Sequence.UI.Commands.ToolBarItem toolBarItem, int index)
                {
                    var item = (ToolBarItem)null;

                    var command = toolBarItem.Command;
                    if (command is InvokeCommand)
                    {
                        item = new ToolBarItem();
                        items.Add(item);
                        ConfigureToolBarItem(item, (InvokeCommand)command, index);
                    }
                    else if (command is OpenDialogCommand)
                    {
                        item = new ToolBarItem();
                        items.Add(item);
                        ConfigureToolBarItem(item, (OpenDialogCommand)command, index);
                    }
                    else if (command is OpenWindowCommand)
                    {
                        item = new ToolBarItem();
                        items.Add(item);
                        ConfigureToolBarItem(item, (OpenWindowCommand)command, index);
                    }
                    else if (command is JavaScriptCommand)
                    {
                        item = new ToolBarItem();
                        items.Add(item);
                        ConfigureToolBarItem(item, (JavaScriptCommand)command, index);
                    }

                    if (item == null)
                        return false;

                    // Toolbar clicks never trigger page validation.
                    item.CausesValidation = false;

                    if (!string.IsNullOrEmpty(toolBarItem.Image))
                    {
                        item.ImageUrl = this.owner.ImagesLocaltion + toolBarItem.Image;
                    }

                    item.ToolTip = toolBarItem.Tooltip;

                    item.Text = toolBarItem.Text;

                    var cssClass = toolBarItem.CssClass;
                    if (!string.IsNullOrEmpty(cssClass))
                    {
                        item.CssClass = cssClass;
                    }
                    item.CssClass = cssClass;

                    return true;
                }

                /// <summary>
                /// The click posts back with the command id as CommandName; OnToolBarItemCommand
                /// hands it back to the model.
                /// </summary>
                private void ConfigureToolBarItem(ToolBarItem item, InvokeCommand actionCommand, int index)
                {
                    item.ID = "ti" + index.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    item.CommandName = actionCommand.Id;
                }

                private void ConfigureToolBarItem(ToolBarItem item, OpenDialogCommand openDialogCommand, int index)
                {
                    item.ID = "ti" + index.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

                    // Takes the command of the first result whose value is "OK". If that command
                    // is not an InvokeCommand, the item gets no CommandName. The loop stops at the
                    // first OK either way.
                    if (openDialogCommand.Results != null)
                    {
                        foreach (var result in openDialogCommand.Results)
                        {
                            if (result.Value == "OK")
                            {
                                var invokeCommand = result.Command as InvokeCommand;
                                if (invokeCommand == null)
                                    break;

                                item.CommandName = invokeCommand.Id;
                                break;
                            }
                        }
                    }

                    this.CreateModalWindow(item, openDialogCommand, index);
                }

                private void ConfigureToolBarItem(ToolBarItem item, OpenWindowCommand openWindowCommand, int index)
                {
                    // With no URL the item keeps only its ID and gets no click script.
                    item.ID = "ti" + index.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

                    var url = openWindowCommand.Url;
                    if (string.IsNullOrEmpty(url))
                        return;

                    // Each feature is written as key=value plus a comma, so the string ends with a
                    // comma. E.g. width "400", height "300", Resizable false and every Show flag
                    // and Scrollable true give "width=400,height=300,resizable=no,".
                    StringBuilder features = new StringBuilder();
                    if (!string.IsNullOrEmpty(openWindowCommand.Width))
                    {
                        AppenOpenWindowFeatureValue(features, "width", openWindowCommand.Width);
                    }
                    if (!string.IsNullOrEmpty(openWindowCommand.Height))
                    {
                        AppenOpenWindowFeatureValue(features, "height", openWindowCommand.Height);
                    }
                    if (!string.IsNullOrEmpty(openWindowCommand.Left))
                    {
                        AppenOpenWindowFeatureValue(features, "left", openWindowCommand.Left);
                    }
                    if (!string.IsNullOrEmpty(openWindowCommand.Top))
                    {
                        AppenOpenWindowFeatureValue(features, "top", openWindowCommand.Top);
                    }

                    if (openWindowCommand.FullScreen)
                    {
                        AppenOpenWindowFeatureValue(features, "fullscreen", "yes");
                    }

                    // Location, menu bar, scrollbars, status bar and toolbar add a "no" entry only
                    // when turned off, while resizable is always written.
                    if (!openWindowCommand.ShowLocation)
                    {
                        AppenOpenWindowFeatureValue(features, "location", "no");
                    }
                    if (!openWindowCommand.ShowMenuBar)
                    {
                        AppenOpenWindowFeatureValue(features, "menubar", "no");
                    }
                    AppenOpenWindowFeatureValue(features, "resizable", openWindowCommand.Resizable ? "yes" : "no");
                    if (!openWindowCommand.Scrollable)
                    {
                        AppenOpenWindowFeatureValue(features, "scrollbars", "no");
                    }
                    if (!openWindowCommand.ShowStatusBar)
                    {
                        AppenOpenWindowFeatureValue(features, "status", "no");
                    }
                    if (!openWindowCommand.ShowToolBar)
                    {
                        AppenOpenWindowFeatureValue(features, "toolbar", "no");
                    }

                    // The target falls back to "_blank" when Name is null, and the closing "return
                    // false;" stops the click from also posting back.
                    var script = "window.open(" +
                                 serializer.Serialize(url) +
                                 ", " +
                                 serializer.Serialize(openWindowCommand.Name ?? "_blank") +
                                 ", " +
                                 serializer.Serialize(features.ToString()) +
                                 ", " +
                                 (openWindowCommand.Replace ? "true" : "false") +
                                 ");return false;";
                    item.OnClientClick = script;
                }

                private void ConfigureToolBarItem(ToolBarItem item, JavaScriptCommand javaScriptCommand, int index)
                {
                    // Produces "return fn(args) === true;", so the click goes ahead only when the
                    // function returns exactly true. E.g. FunctionName "save" with string values
                    // "a" and "b" gives return save("a","b") === true;. Only parameter values are
                    // serialized, and the function name goes in as given. With no function name
                    // the item has no script.
                    item.ID = "ti" + index.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

                    var functionName = javaScriptCommand.FunctionName;
                    if (string.IsNullOrEmpty(functionName))
                        return;

                    var onClientClick = new StringBuilder();
                    onClientClick.Append("return ");
                    onClientClick.Append(functionName);
                    onClientClick.Append("(");

                    var parameters = javaScriptCommand.Parameters;
                    if (parameters != null && parameters.Count > 0)
                    {
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            if (i > 0)
                            {
                                onClientClick.Append(",");
                            }
                            onClientClick.Append(serializer.Serialize(parameters[i].Value));
                        }
                    }
                    onClientClick.Append(") === true;");
                    item.OnClientClick = onClientClick.ToString();
                }

                /// <summary>
                /// Gives each URL, compared case-insensitively, one random name: "tbi" plus 32 hex
                /// digits. The name is reused for as long as this adapter lives, and the dictionary
                /// is created on the first call.
                /// </summary>
                private string GetCachedScriptLibraryNames(string url)
                {
                    if (cachedScriptLibraryNames == null)
                    {
                        cachedScriptLibraryNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }
                    var libraryName = (string)null;
                    if (!cachedScriptLibraryNames.TryGetValue(url, out libraryName))
                    {
                        libraryName = "tbi" + Guid.NewGuid().ToString("N");
                        cachedScriptLibraryNames.Add(url, libraryName);
                    }
                    return libraryName;
                }

                /// <summary>
                /// Every entry ends in a comma, including the last one.
                /// </summary>
                private static void AppenOpenWindowFeatureValue(StringBuilder features, string key, string value)
                {
                    features.Append(key);
                    features.Append("=");
                    features.Append(value);
                    features.Append(",");
                }

                /// <summary>
                /// Called for each dialog item after its ID, and any CommandName from an OK result,
                /// is set.
                /// </summary>
                protected abstract void CreateModalWindow(ToolBarItem item, OpenDialogCommand openDialogCommand, int index);
            }
        }
    }
}
