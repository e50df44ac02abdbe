/*
 * Extension methods over ASP.NET Web Forms: typed reads and writes of a StateBag, typed and
 * recursive control lookup, list selection by value or text, and generation of client script. The
 * script helpers come in pairs, one for ClientScriptManager and one for the AJAX ScriptManager.
 * Each public overload only wraps the matching registration call in a delegate and hands it to a
 * shared private builder, so both produce the same JavaScript. A builder first registers a named
 * block of helper functions, then resolves the target URL and appends the query string and window
 * feature text. It returns inline handler code that calls those helpers.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// Contains extension methods for System.Web.UI Namespace
    /// </summary>
    public static class UIExtensions
    {
        #region ViewState extension methods

        /// <summary>
        /// Retrieves a ViewState value as a given type.
        /// </summary>
        /// <typeparam name="T">Type to retrieve the value as.</typeparam>
        /// <param name="bag">ViewState object.</param>
        /// <param name="key">Key for the value to retrieve.</param>
        /// <returns>Value retrieved as a T type, or null if not set.</returns>
        public static T Get<T>(this StateBag bag, string key)
        {
            // Indexing a StateBag with an absent key yields null, which is how an unset key is
            // told apart from a stored value.
            object value = bag[key];
            // A stored value of another type makes the cast throw InvalidCastException rather than
            // fall back; an unset key gives default(T), so 0 for int and null for reference types.
            if (value != null)
                return (T)value;
            return default(T);
        }

        /// <summary>
        /// Retrieves a ViewState value as a given type with a specified default value.
        /// </summary>
        /// <typeparam name="T">Type to retrieve the value as.</typeparam>
        /// <param name="bag">ViewState object.</param>
        /// <param name="key">Key for the value to retrieve.</param>
        /// <param name="defaultValue">Value to return if not set.</param>
        /// <returns>Value retrieved as a T type, or defaultValue if not set.</returns>
        public static T Get<T>(this StateBag bag, string key, T defaultValue)
        {
            // Same lookup as the overload above, but the caller picks the fallback, e.g.
            // Get("Page", 1) returns 1 when nothing is stored and the stored number otherwise.
            object value = bag[key];
            if (value != null)
                return (T)value;
            // A stored value that equals default(T) is still returned as stored; only a null entry
            // leads to defaultValue.
            return defaultValue;
        }

        /// <summary>
        /// Sets a ViewState value.
        /// </summary>
        /// <param name="bag">ViewState object.</param>
        /// <param name="key">Key for the value to set.</param>
        /// <param name="value">Value to set.</param>
        public static void Set<T>(this StateBag bag, string key, object value)
        {
            // T plays no part in the write; the value goes in as object, and Get<T> applies the
            // type on the way out.
            bag[key] = value;
        }

        /// <summary>
        /// Sets a ViewState value given without a type argument (the callers' ViewState.Set(key, value)).
        /// </summary>
        public static void Set(this StateBag bag, string key, object value)
        {
            // Writing replaces any earlier value stored under the same key.
            bag[key] = value;
        }

        #endregion

        #region Control extension methods

        /// <summary>
        /// Finds a control with a specified ID and a expected type.
        /// </summary>
        /// <typeparam name="T">Type expected to be found.</typeparam>
        /// <param name="parent">Parent in the control hierarchy to start the search in.</param>
        /// <param name="id">ID of the control to find.</param>
        /// <returns>T object if found, or null if not found.</returns>
        public static T FindControl<T>(this Control parent, string id) where T : Control
        {
            // Control.FindControl searches only the current naming container, and the as cast
            // turns a found control of another type into null, so a wrong type and a missing ID
            // look the same to the caller.
            return parent.FindControl(id) as T;
        }

        /// <summary>
        /// Recursively finds a control with a specified ID and a expected type.
        /// </summary>
        /// <typeparam name="T">Type expected to be found.</typeparam>
        /// <param name="parent">Parent in the control hierarchy to start the search in.</param>
        /// <param name="id">ID of the control to find.</param>
        /// <returns>T object if found, or null if not found.</returns>
        public static T FindControlRecursive<T>(this Control parent, string id) where T : Control
        {
            // The search is depth-first: each level first asks FindControl on the control itself,
            // then descends into each child in order and returns the first match.
            T ctrl = null;

            // A null parent gives null instead of throwing.
            if (parent != null)
            {
                // A match inside this naming container returns at once; the child walk below
                // reaches controls in nested naming containers that FindControl alone would not
                // see.
                ctrl = parent.FindControl<T>(id);
                if (ctrl != null) return ctrl;

                // Each child starts its own full search, so cost grows with the size of the
                // subtree; a control with the ID but of another type does not stop the walk, which
                // moves on to later children.
                foreach (Control child in parent.Controls)
                {
                    ctrl = child.FindControlRecursive<T>(id);
                    if (ctrl != null) return ctrl;
                }
            }

            return ctrl;
        }

        #endregion

        #region ListControl extension methods

        /// <summary>
        /// Sets the selected value.
        /// </summary>
        /// <param name="listControl">List control.</param>
        /// <param name="value">Value.</param>
        /// <returns>True if the item was found and selected, false otherwise.</returns>
        public static bool TrySetSelectedValue(this ListControl listControl, string value)
        {
            // Clearing first means a missing value leaves nothing selected instead of keeping the
            // old selection, and a multi-select list ends up with just the matched item.
            if (listControl.SelectedIndex != -1)
                listControl.SelectedIndex = -1;

            // FindByValue returns the first item with that value, or null when none has it.
            var item = listControl.Items.FindByValue(value);
            if (item != null)
            {
                item.Selected = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the selected value using the text.
        /// </summary>
        /// <param name="listControl">List control.</param>
        /// <param name="text">Text.</param>
        /// <returns>True if the item was found and selected, false otherwise.</returns>
        public static bool TrySetSelectedValueByText(this ListControl listControl, string text)
        {
            // Same clearing as TrySetSelectedValue, so unmatched text leaves the list with no
            // selection.
            if (listControl.SelectedIndex != -1)
                listControl.SelectedIndex = -1;

            // Matches on the item's display text instead of its value; when several items share
            // the text, the first is selected.
            var item = listControl.Items.FindByText(text);
            if (item != null)
            {
                item.Selected = true;
                return true;
            }

            return false;
        }

        #endregion

        #region JavaScript extension methods

        /// <summary>
        /// Uses the control's server ID as the JavaScript variable name, e.g. a TextBox with ID
        /// NameBox gets a page-level variable NameBox that holds its rendered element.
        /// </summary>
        public static void RegisterControlOnClient(this Control owner, Control c)
        {
            owner.RegisterControlOnClient(c.ID, c);
        }

        public static void RegisterControlOnClient(this Control owner, string clientId, Control c)
        {
            // Without a page there is nowhere to register script, so a control not yet placed in a
            // page gets nothing registered and no error.
            Page page = owner.Page;
            if (page != null)
            {
                // When the page has an AJAX ScriptManager, the static
                // ScriptManager.RegisterStartupScript is used so the script also reaches partial
                // postbacks; otherwise the plain ClientScriptManager path is taken.
                ScriptManager manager = ScriptManager.GetCurrent(page);
                if (manager != null)
                {
                    // The key depends only on ClientID, e.g. ClientID Main_NameBox gives key
                    // registerMain_NameBoxOnClient and script var NameBox =
                    // document.getElementById('Main_NameBox');, so a second registration of the
                    // same control under another variable name is ignored.
                    ScriptManager.RegisterStartupScript(page, typeof(Control), "register" + c.ClientID + "OnClient",
                        String.Concat("var ", clientId, " = document.getElementById('", c.ClientID, "');", "\n"),
                        true);
                    return;
                }
                else
                {
                    page.ClientScript.RegisterStartupScript(typeof(Control), "register" + c.ClientID + "OnClient",
                        String.Concat("var ", clientId, " = document.getElementById('", c.ClientID, "');", "\n"),
                        true);
                }
            }
        }

        /// <summary>
        /// Registers the control's script variable through the given script manager (the e-mail
        /// designer's attachments view passes the page's), so it is also emitted on partial postbacks.
        /// </summary>
        public static void RegisterControlOnClient(this Control owner, ScriptManager manager, string clientId, Control c)
        {
            // A null manager falls back to the overload that looks the manager up itself, which
            // may still find one on the page or use ClientScript.
            if (manager == null)
            {
                owner.RegisterControlOnClient(clientId, c);
                return;
            }

            // Uses the same key and script text as the other overloads, so the result is the same
            // global variable.
            ScriptManager.RegisterStartupScript(owner.Page, typeof(Control), "register" + c.ClientID + "OnClient",
                String.Concat("var ", clientId, " = document.getElementById('", c.ClientID, "');", "\n"),
                true);
        }

        /// <summary>
        /// The emitted block hooks the PageRequestManager begin and end request events once per
        /// page load and sets updatePanelPerformsCallback while an async postback runs. A server
        /// error from a partial postback becomes an alert with the framework's exception prefix
        /// removed, and is marked handled so the default handling does not run. The block needs the
        /// Sys client library on the page, and the hooks are removed on unload.
        /// </summary>
        public static void RegisterUpdatePanelCallBackErrorHandler(this ClientScriptManager manager)
        {
            // The fixed type and key make repeated calls on one page register the block only once.
            manager.RegisterStartupScript(typeof(Page), "UpdatePanelCallbackErrorHandler", 
                 @"
var updatePanelPerformsCallback = false;
var updatePanelCallbackErrorHandlerAttached = false;
Sys.Application.add_load(UpdatePanelCallbackErrorHandlerInit);
Sys.Application.add_unload(UpdatePanelCallbackErrorHandlerRemove);

function UpdatePanelCallbackErrorHandlerInit()
{
    if (!updatePanelCallbackErrorHandlerAttached)
    {
        Sys.WebForms.PageRequestManager.getInstance().add_beginRequest(BeginRequestHandler);
        Sys.WebForms.PageRequestManager.getInstance().add_endRequest(UpdatePanelCallbackErrorHandler);
        updatePanelCallbackErrorHandlerAttached = true;
    }
}

function BeginRequestHandler(sender, args)
{
    updatePanelPerformsCallback = true;
}

function UpdatePanelCallbackErrorHandler(sender, args)
{
    if (args.get_error() != undefined)
    {
        var errorMessage = args.get_error().message.replace(""Sys.WebForms.PageRequestManagerServerErrorException:"", """");
        alert(errorMessage);
        args.set_errorHandled(true);
    }
    
    updatePanelPerformsCallback = false;
}

function UpdatePanelCallbackErrorHandlerRemove()
{
    if (updatePanelCallbackErrorHandlerAttached)
    {
        Sys.WebForms.PageRequestManager.getInstance().remove_beginRequest(BeginRequestHandler);
        Sys.WebForms.PageRequestManager.getInstance().remove_endRequest(UpdatePanelCallbackErrorHandler);
    }
    Sys.Application.remove_load(UpdatePanelCallbackErrorHandlerInit);
    Sys.Application.remove_unload(UpdatePanelCallbackErrorHandlerRemove)
}

",
                 true);
        }

        #region ShowModalDialog

        /// <summary>
        /// Registers through ClientScript under the fixed key ShowModalDialog, so only the first
        /// call per page adds the helper functions.
        /// </summary>
        public static void RegisterShowModalDialogScriptBlock(this ClientScriptManager manager, Control owner)
        {
            RegisterShowModalDialogScriptBlock(
                (scriptBlock) => { manager.RegisterClientScriptBlock(typeof(Page), "ShowModalDialog", scriptBlock, true); },
                owner);
        }

        /// <summary>
        /// Registers against the owner control through ScriptManager, so the helper block is also
        /// sent when that control is refreshed by a partial postback.
        /// </summary>
        public static void RegisterShowModalDialogScriptBlock(this ScriptManager manager, Control owner)
        {
            RegisterShowModalDialogScriptBlock(
                (scriptBlock) => { ScriptManager.RegisterClientScriptBlock(owner, typeof(Page), "ShowModalDialog", scriptBlock, true); },
                owner);
        }

        /// <summary>
        /// The returned string is inline handler code for an event attribute such as onclick: it
        /// reads the event variable and uses return, and any object data is put into a hidden field
        /// through ClientScript.
        /// </summary>
        public static string GetShowModalDialogReference(this ClientScriptManager manager, ShowModalDialogOptions options)
        {
            return GetShowModalDialogReference(
                (c) => { manager.RegisterShowModalDialogScriptBlock(c); },
                (key, value) => { manager.RegisterHiddenField(key, value); },
                options);
        }

        /// <summary>
        /// Hidden fields go through ScriptManager.RegisterHiddenField with options.Owner as the
        /// control, matching the ScriptManager path used for the script block.
        /// </summary>
        public static string GetShowModalDialogReference(this ScriptManager manager, ShowModalDialogOptions options)
        {
            return GetShowModalDialogReference(
                (c) => { manager.RegisterShowModalDialogScriptBlock(c); },
                (key, value) => { ScriptManager.RegisterHiddenField(options.Owner, key, value); },
                options);
        }

        #endregion

        #region WindowOpen

        /// <summary>
        /// Same pattern as the modal dialog pair, under the fixed key WindowOpen.
        /// </summary>
        public static void RegisterOpenWindowScriptBlock(this ClientScriptManager manager, Control owner)
        {
            RegisterOpenWindowScriptBlock(
                (scriptBlock) => { manager.RegisterClientScriptBlock(typeof(Page), "WindowOpen", scriptBlock, true); },
                owner);
        }

        public static void RegisterOpenWindowScriptBlock(this ScriptManager manager, Control owner)
        {
            RegisterOpenWindowScriptBlock(
                (scriptBlock) => { ScriptManager.RegisterClientScriptBlock(owner, typeof(Page), "WindowOpen", scriptBlock, true); },
                owner);
        }

        /// <summary>
        /// No hidden field delegate is passed because the window builder sends no object data.
        /// </summary>
        public static string GetOpenWindowReference(this ClientScriptManager manager, OpenWindowOptions options)
        {
            return GetOpenWindowReference(
                (c) => { manager.RegisterOpenWindowScriptBlock(c); },
                options);
        }

        public static string GetOpenWindowReference(this ScriptManager manager, OpenWindowOptions options)
        {
            return GetOpenWindowReference(
                (c) => { manager.RegisterOpenWindowScriptBlock(c); },
                options);
        }

        #endregion

        /// <summary>
        /// The handler calls __showModalDialog with seven positional arguments plus event: URL, URL
        /// modifier, dialog arguments, return callback, data sender, feature text and extra data
        /// sender. Each optional slot holds either a JavaScript function expression or the literal
        /// null, which the helper tells apart with typeof.
        /// </summary>
        private static string GetShowModalDialogReference(Action<Control> registerShowModealDialogScriptBlock, Action<string, string> registerHiddenField, ShowModalDialogOptions options)
        {
            // Call ShowModalDialog script block register method
            registerShowModealDialogScriptBlock(options.Owner);

            // Add relative url to page access whitelist
            ClickjackingProtection.TryAddFullPathToWhitelist(options.Url);

            // Get full url
            string url = options.Owner.Page.ResolveUrl(options.Url);
            // The query string is appended only when it has entries, joined with & when the
            // resolved URL already has a ? and with ? otherwise, e.g. /Pick.aspx?mode=1 gets &
            // before the query string text.
            if (options.QueryString.Count > 0)
            {
                if (!url.Contains('?'))
                    url += "?";
                else
                    url += "&";
                url += options.QueryString.ToString();
            }

            // Modal dialog features use key:value; pairs, unlike the key=value, list built for
            // window.open below, e.g. Width 400px and Height 300px give
            // dialogWidth:400px;dialogHeight:300px;.
            var features = new StringBuilder();

            // Unit.Empty means not set, so unset sizes and positions are left out and the dialog
            // uses its own defaults.
            if (options.Width != Unit.Empty)
                features.AppendModalWindowFeatureValue("dialogWidth", options.Width.ToString());

            if (options.Height != Unit.Empty)
                features.AppendModalWindowFeatureValue("dialogHeight", options.Height.ToString());

            if (options.Left != Unit.Empty)
                features.AppendModalWindowFeatureValue("dialogLeft", options.Left.ToString());

            if (options.Top != Unit.Empty)
                features.AppendModalWindowFeatureValue("dialogTop", options.Top.ToString());

            // center, scroll and status are only ever written as no and resizable only as yes, so
            // when a flag is in its other state the key is left out.
            if (!options.Center)
                features.AppendModalWindowFeatureValue("center", "no");

            if (options.Resizable)
                features.AppendModalWindowFeatureValue("resizable", "yes");

            if (!options.Scrollable)
                features.AppendModalWindowFeatureValue("scroll", "no");

            if (!options.ShowStatusBar)
                features.AppendModalWindowFeatureValue("status", "no");

            // With a ClientValueControl and no custom modifier, a function is built that reads the
            // control's value at click time and adds it to the URL: values of up to 100 characters
            // go as value=<encoded text>, and longer ones are posted through __sendData and passed
            // as object=<key>.
            string customUrlModifier = null;
            if (!String.IsNullOrEmpty(options.ClientValueControl))
            {
                // The generated code first tries a global variable named after ClientValueControl,
                // as RegisterControlOnClient creates, and falls back to document.getElementById
                // with the same name.
                if (String.IsNullOrEmpty(options.ClientUrlModifier))
                    customUrlModifier = @"function(url) { var v; if (typeof(" + options.ClientValueControl + @") != ""undefined"") v = " + options.ClientValueControl + @".value; else v = document.getElementById(""" + options.ClientValueControl + @""").value; return url + ((url.indexOf(""?"") == -1) ? ""?"" : ""&"") + ((v.length > 100) ? ""object="" + __sendData(" + options.ClientValueControl + @".id, 1) : ""value="" + encodeURIComponent(v)); }";
            }

            string customSendData = null;
            // Object data is serialized into a hidden field keyed by ClientObjectControl; when the
            // dialog opens, __sendData posts it to the helper page and the key is added to the URL
            // as object=.
            if (options.Object != null)
            {
                string objectKey = options.ClientObjectControl;
                registerHiddenField(objectKey, options.GetObjectValue());
                customSendData = @"function(){ return __sendData(""" + objectKey + @"""); }";
            }

            // Precedence: the value-control modifier built above wins over
            // options.ClientUrlModifier, and when neither is set the literal null is emitted, so
            // the helper keeps the URL unchanged.
            customUrlModifier = customUrlModifier ?? options.ClientUrlModifier ?? "null";
            customSendData = customSendData ?? "null";

            // Extra data follows the same hidden-field pattern as Object, but __sendExtraData
            // posts the raw field text without a key= prefix, and the URL gets extraData=.
            string customSendExtraData = "null";
            string extraDataKey = options.ExtraDataControl;
            if (!String.IsNullOrEmpty(extraDataKey))
            {
                registerHiddenField(extraDataKey, options.GetExtraData());
                customSendExtraData = @"function(){ return __sendExtraData(""" + extraDataKey + @"""); }";
            }

            // Arguments is emitted as raw JavaScript; without it an empty array is passed as the
            // dialog argument.
            string args = options.Arguments ?? "new Array()";

            // A default return handler is built only when ClientValueControl is set and
            // ClientCallback is not: it writes any defined return value into that control, then
            // returns false when CancelPostBack is set and true otherwise.
            string onModalDialogReturn = null;
            if (!String.IsNullOrEmpty(options.ClientValueControl) && String.IsNullOrEmpty(options.ClientCallback))
            {
                onModalDialogReturn = @"function(val){ if (val != undefined){ if (typeof(" + options.ClientValueControl + @") != ""undefined"") " + options.ClientValueControl + @".value = val; else document.getElementById(""" + options.ClientValueControl + @""").value = val; }; return " + (options.CancelPostBack ? " false" : "true") + "; }";
            }
            // Otherwise ClientCallback is used as given, or null, in which case the helper's
            // wrapper treats any defined return value as success.
            onModalDialogReturn = onModalDialogReturn ?? options.ClientCallback ?? "null";

            string script = null;
            // With CancelPostBack the handler always returns false, so the clicked element never
            // posts back; an event already marked __processed also returns early.
            if (options.CancelPostBack)
            {
                script = "if (event && event.__processed) return false; else { __showModalDialog("
                            + String.Concat(JsUtil.EncloseJsValueString(url), ",", customUrlModifier, ",", args, ",", onModalDialogReturn, ",", customSendData, ",", JsUtil.EncloseJsValueString(features.ToString()), ",", customSendExtraData)
                            + ", event); return false; }";
            }
            else
            {
                // Without CancelPostBack the handler returns false whenever the result of
                // __showModalDialog is falsy, and otherwise falls through to the element's default
                // action.
                script = "if (event && event.__processed) return true; else { if (!__showModalDialog("
                            + String.Concat(JsUtil.EncloseJsValueString(url), ",", customUrlModifier, ",", args, ",", onModalDialogReturn, ",", customSendData, ",", JsUtil.EncloseJsValueString(features.ToString()), ",", customSendExtraData)
                            + ", event)) { return false; }; }";
            }

            return script;
        }

        private static void RegisterShowModalDialogScriptBlock(Action<string> registerScriptBlock, Control owner)
        {
            // The helper page path is resolved once on the server and written into the script, so
            // the data senders post to the same URL from any page depth.
            string modalDisplayHelperPath = owner.Page.ResolveUrl("~/Web/UI/Common/Pages/ModalDialogHelper.aspx");

            // __showModalDialog applies the URL modifier, posts any data, appends object= and
            // extraData= keys, and adds a random __r parameter so each open gets a distinct URL.
            // It then calls top.showModalDialog when present, else window.showModalDialog, with
            // the callback wrapper, the event and this window.
            string script = @"
function __showModalDialog(url, urlmodifier, arg, callback, dataSender, features, extraDataSender, originalEvent)
{

    var u = (typeof urlmodifier == ""function"") ? urlmodifier(url) : url;
    if (u == null) { return false; }

    var a = (typeof arg == ""function"") ? arg() : arg;
    var dk = (typeof dataSender == ""function"") ? dataSender() : null;
    var edk = (typeof extraDataSender == ""function"") ? extraDataSender() : null;

    if (dk != null) u += ((u.indexOf(""?"") == -1) ? ""?"" : ""&"") + ""object="" + dk;
    if (edk != null) u += ((u.indexOf(""?"") == -1) ? ""?"" : ""&"") + ""extraData="" + edk;

    u += ((u.indexOf(""?"") == -1) ? ""?"" : ""&"" ) + ""__r="" + Math.random();
    
    var func = function (retval) {
        if (typeof callback == ""function"") return callback(retval);
        return retval != undefined;
    }
    if (top.showModalDialog) top.showModalDialog(u,a,features,func,originalEvent,this,true); else window.showModalDialog(u,a,features,func,originalEvent,this,true);
}

function __sendData(dataKey, native)
{
    var data = document.getElementById(dataKey).value;
    if (data.length == 0) { return; }
    if (native) dataKey += ""nonSerialized"";
    var xmlHttp;
    if (""ActiveXObject"" in window) { xmlHttp = new ActiveXObject(""Microsoft.XMLHTTP""); } else { xmlHttp = new XMLHttpRequest(); }
    xmlHttp.open(""post"","""
                + modalDisplayHelperPath
                + @"?object="" + dataKey, false);
    xmlHttp.setRequestHeader(""Content-Type"", ""application/x-www-form-urlencoded"");
    xmlHttp.send(dataKey + ""="" + encodeURIComponent(data));

    return dataKey;
}

function __sendExtraData(dataKey)
{
    var data = document.getElementById(dataKey).value;
    if (data.length == 0) { return; }
    var xmlHttp;
    if (""ActiveXObject"" in window) { xmlHttp = new ActiveXObject(""Microsoft.XMLHTTP""); } else { xmlHttp = new XMLHttpRequest(); }
    xmlHttp.open(""post"","""
                + modalDisplayHelperPath
                + @"?extraData="" + dataKey, false);
    xmlHttp.setRequestHeader(""Content-Type"", ""application/x-www-form-urlencoded"");
    xmlHttp.send(data);

    return dataKey;
}
";

            // The data senders post synchronously, so the data reaches the helper page before the
            // dialog requests its URL. An empty hidden field makes a sender return undefined,
            // which the != null checks treat as absent, so no key is added. With native set,
            // __sendData adds nonSerialized to the key.
            registerScriptBlock(script);
        }

        /// <summary>
        /// The handler calls __windowOpen with twelve positional arguments plus event; the booleans
        /// are written as lower-case true or false literals through ToString().ToLower().
        /// </summary>
        private static string GetOpenWindowReference(Action<Control> registerOpenWindowScriptBlock, OpenWindowOptions options)
        {
            // Call OpenWindow script block register method
            registerOpenWindowScriptBlock(options.Owner);

            // Add relative url to page access whitelist
            ClickjackingProtection.TryAddFullPathToWhitelist(options.Url);

            // Get full url
            string url = options.Owner.Page.ResolveUrl(options.Url);
            // Same query string joining as the modal dialog builder.
            if (options.QueryString.Count > 0)
            {
                if (!url.Contains('?'))
                    url += "?";
                else
                    url += "&";
                url += options.QueryString.ToString();
            }

            // window.open features use key=value with a trailing comma after each pair, e.g.
            // Resizable true and Scrollable false give resizable=yes,scrollbars=no,.
            var features = new StringBuilder();

            if (options.ChannelMode)
                features.AppendOpenWindowFeatureValue("channelmode", "yes");

            if (!options.ShowDirectories)
                features.AppendOpenWindowFeatureValue("directories", "no");

            if (options.FullScreen)
                features.AppendOpenWindowFeatureValue("fullscreen", "yes");

            if (!options.ShowLocation)
                features.AppendOpenWindowFeatureValue("location", "no");

            if (!options.ShowMenuBar)
                features.AppendOpenWindowFeatureValue("menubar", "no");

            // resizable and scrollbars are always written, as yes or no, while the other flags are
            // written only in one state.
            features.AppendOpenWindowFeatureValue("resizable", options.Resizable ? "yes" : "no");

            features.AppendOpenWindowFeatureValue("scrollbars", options.Scrollable ? "yes" : "no");

            if (!options.ShowStatusBar)
                features.AppendOpenWindowFeatureValue("status", "no");

            if (!options.ShowTitleBar)
                features.AppendOpenWindowFeatureValue("titlebar", "no");

            if (!options.ShowToolBar)
                features.AppendOpenWindowFeatureValue("toolbar", "no");

            if (!options.CopyHistory)
                features.AppendOpenWindowFeatureValue("copyhistory", "no");

            // Only a caller-supplied modifier is used; there is no value-control path like the one
            // in the modal dialog builder.
            string customUrlModifier = options.ClientUrlModifier ?? "null";

            // An explicit Name wins; otherwise a Target other than None becomes its lower-case
            // name with a leading underscore, e.g. a member Blank gives _blank; with neither, an
            // empty name is passed.
            string name = String.Empty;
            if (!String.IsNullOrEmpty(options.Name))
                name = options.Name;
            else if (options.Target != OpenWindowTarget.None)
                name = "_" + options.Target.ToString().ToLower(); 

            // Use WidthScript if present
            string width = options.WidthScript;
            // WidthScript and HeightScript are inserted as raw JavaScript and can compute a size
            // at click time; otherwise the Unit text is quoted, and Unit.Empty yields an empty
            // string, which the helper skips because its length is 0.
            if (String.IsNullOrEmpty(width))
                width = JsUtil.EncloseJsValueString(options.Width.ToString());
            
            // Use HeightScript if present
            string height = options.HeightScript;
            if (String.IsNullOrEmpty(height))
                height = JsUtil.EncloseJsValueString(options.Height.ToString());

            // Left and Top are always passed as quoted Unit text; the helper uses them only when
            // the matching width or height is present, and center replaces them with a position
            // computed from the screen's available size.
            string script = "if (event && event.__processed) return false; else { var __windowOpenResult = __windowOpen("
                + String.Concat(JsUtil.EncloseJsValueString(url), ",", customUrlModifier, ",", JsUtil.EncloseJsValueString(name), ",", JsUtil.EncloseJsValueString(features.ToString()), ",", options.Replace.ToString().ToLower(), ",", options.Center.ToString().ToLower())
                + "," + JsUtil.EncloseJsValueString(options.Left.ToString())
                + "," + JsUtil.EncloseJsValueString(options.Top.ToString())
                + "," + width
                + "," + height
                + "," + options.UsingModalOpener.ToString().ToLower() 
                + "," + options.IsModal.ToString().ToLower()
                + ",event);";

            // With CancelPostBack the handler returns false after opening; otherwise it returns
            // what __windowOpen returned, the window object or the dialog result, so a falsy
            // result cancels the element's default action.
            if(options.CancelPostBack)
                script += "}return false;";
            else
                script += "}return __windowOpenResult;";

            return script;
        }

        private static void RegisterOpenWindowScriptBlock(Action<string> registerScriptBlock, Control owner)
        {
            // Centering example: availWidth 1280 and width 400px give left=(1280-400)/2=440px,
            // with parseInt turning the text 400px into 400. With usingModalOpener, the name goes
            // into the argument slot and null into the callback slot, and isModal is passed;
            // otherwise window.open gets replace as its fourth argument.
            string script = @"
function __windowOpen(url, urlmodifier, name, features, replace, center, leftw, toph, width, height, usingModalOpener, isModal, originalEvent)
{
    if (width.length > 0)
    {
        features += ""width="" + width + "","";

        if (center || leftw.length > 0)
        {
            var w = parseInt(width);
            var l = (center) ? ((window.screen.availWidth - w) / 2) + ""px"" : leftw;
            features += ""left="" + l + "","";
        }
    }
    if (height.length > 0)
    {
        var h = parseInt(height);
        features += ""height="" + height + "","";

        if (center || toph.length > 0)
        {
            var t = (center) ? ((window.screen.availHeight - h) / 2) + ""px"" : toph;
            features += ""top="" + t + "","";
        }
    }

    var u = (typeof urlmodifier == ""function"") ? urlmodifier(url) : url;

    if(usingModalOpener)
    {
            if (top.showModalDialog)
                return top.showModalDialog(u,name,features, null, originalEvent, window, isModal); 
            else 
                return window.showModalDialog(u,name,features, null, originalEvent, window, isModal);
    }
    else
        return window.open(u, name, features, replace);
}
";

            registerScriptBlock(script);
        }

        #endregion

        /// <summary>
        /// Produces key:value; segments for the modal dialog feature string; nothing is escaped, so
        /// keys and values must not contain : or ;.
        /// </summary>
        private static void AppendModalWindowFeatureValue(this StringBuilder features, string key, string value)
        {
            features.Append(key);
            features.Append(":");
            features.Append(value);
            features.Append(";");
        }

        /// <summary>
        /// Produces key=value, segments; the trailing comma is kept because __windowOpen appends
        /// width=, height=, left= and top= directly after the built text.
        /// </summary>
        private static void AppendOpenWindowFeatureValue(this StringBuilder features, string key, string value)
        {
            features.Append(key);
            features.Append("=");
            features.Append(value);
            features.Append(",");
        }
    }
}
