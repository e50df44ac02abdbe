/*
 * Renders a rich text editor as a single textarea whose HTML-encoded text is the control's
 * Content, and on postback reads that textarea back, runs the script filter over it and stores the
 * result as the new Content. OnInit registers the control for postback data so the page calls
 * LoadPostData. OnPreRender registers it with the page's ScriptManager, which RenderContents needs
 * before it can register script descriptors. Settings live in ViewState, each getter passing the
 * same default as its DefaultValue attribute. The stylesheet and context menu collections are held
 * in fields created on first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Views in which the editor lets its content be edited.</summary>
    [Flags]
    public enum EditModes
    {
        Design = 1,
        Html = 2,
        Preview = 4,
        /// <summary>
        /// All is 7 (1 | 2 | 4); test for one view with a bitwise AND, e.g. (EditModes &amp;
        /// EditModes.Html) != 0.
        /// </summary>
        All = Design | Html | Preview
    }

    /// <summary>
    /// Filters the editor runs over posted content. Only RemoveScripts has an effect here: script
    /// elements and inline event handlers are taken out unless scripts are allowed.
    /// </summary>
    [Flags]
    public enum EditorFilters
    {
        None = 0,
        /// <summary>
        /// Flag value 1, so filters combine with bitwise OR and FilterContent tests the bit with
        /// AND.
        /// </summary>
        RemoveScripts = 1
    }

    public enum EditorToolbarMode
    {
        Default = 0,
        PageTop = 1,
        ShowOnFocus = 2,
        Floating = 3
    }

    /// <summary>Whether the content area is a separate frame or a div of the page.</summary>
    public enum EditorContentAreaMode
    {
        Iframe,
        Div
    }

    /// <summary>Stylesheets the content area uses.</summary>
    public class EditorCssFileCollection : Collection<EditorCssFile>
    {
    }

    /// <summary>The context menu shown over elements of one tag name ("*" for every tag).</summary>
    public class EditorContextMenu
    {
        /// <summary>
        /// Created with the menu and never replaced; callers add and remove tool names on the
        /// returned list itself.
        /// </summary>
        private readonly List<string> tools = new List<string>();

        public string TagName { get; set; }

        /// <summary>Names of the tools the menu offers.</summary>
        public List<string> Tools
        {
            get { return tools; }
        }
    }

    public class EditorContextMenuCollection : Collection<EditorContextMenu>
    {
    }

    /// <summary>
    /// Rich text editor. It is written as a text area holding the HTML of the content, which is
    /// posted back as the new content; the configured filters run over what was posted.
    /// </summary>
    public partial class RadEditor : IPostBackDataHandler, IScriptControl
    {
        /// <summary>
        /// Matches a whole script element from opening tag to the nearest closing tag, across line
        /// breaks because of Singleline, or a self-closing script tag. The lazy .*? stops at the
        /// first closing tag, so two scripts are removed one by one without taking the text between
        /// them.
        /// </summary>
        private static readonly Regex ScriptElements = new Regex(@"<script\b[^>]*>.*?</script\s*>|<script\b[^>]*/>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Matches the whitespace before an attribute whose name starts with on, then its value in
        /// double quotes, in single quotes, or unquoted up to whitespace or &gt;. Removing the
        /// leading whitespace with it keeps the tag well formed.
        /// </summary>
        private static readonly Regex EventAttributes = new Regex(@"\s+on[a-z]+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);

        private EditorCssFileCollection cssFiles;
        private EditorContextMenuCollection defaultContextMenus;

        [DefaultValue("")]
        public virtual string Content
        {
            // Unset view state reads as an empty string, never null, so LoadPostData's comparison
            // and HtmlEncode in RenderContents always get a string.
            get { return (string)ViewState["Content"] ?? string.Empty; }
            set { ViewState["Content"] = value; }
        }

        [DefaultValue(EditModes.All)]
        public virtual EditModes EditModes
        {
            get { return GetViewStateValue("EditModes", EditModes.All); }
            set { ViewState["EditModes"] = value; }
        }

        [DefaultValue(EditorFilters.RemoveScripts)]
        public virtual EditorFilters ContentFilters
        {
            get { return GetViewStateValue("ContentFilters", EditorFilters.RemoveScripts); }
            set { ViewState["ContentFilters"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool AllowScripts
        {
            get { return GetViewStateValue("AllowScripts", false); }
            set { ViewState["AllowScripts"] = value; }
        }

        [DefaultValue(EditorToolbarMode.Default)]
        public virtual EditorToolbarMode ToolbarMode
        {
            get { return GetViewStateValue("ToolbarMode", EditorToolbarMode.Default); }
            set { ViewState["ToolbarMode"] = value; }
        }

        [DefaultValue(EditorContentAreaMode.Iframe)]
        public virtual EditorContentAreaMode ContentAreaMode
        {
            get { return GetViewStateValue("ContentAreaMode", EditorContentAreaMode.Iframe); }
            set { ViewState["ContentAreaMode"] = value; }
        }

        [DefaultValue("")]
        public virtual string ExternalDialogsPath
        {
            get { return GetViewStateValue("ExternalDialogsPath", string.Empty); }
            set { ViewState["ExternalDialogsPath"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool EnableComments
        {
            get { return GetViewStateValue("EnableComments", false); }
            set { ViewState["EnableComments"] = value; }
        }

        [DefaultValue("")]
        public virtual string ContentAreaCssFile
        {
            get { return GetViewStateValue("ContentAreaCssFile", string.Empty); }
            set { ViewState["ContentAreaCssFile"] = value; }
        }

        public virtual EditorCssFileCollection CssFiles
        {
            get { return cssFiles ?? (cssFiles = new EditorCssFileCollection()); }
        }

        public virtual EditorContextMenuCollection DefaultContextMenus
        {
            get { return defaultContextMenus ?? (defaultContextMenus = new EditorContextMenuCollection()); }
        }

        /// <summary>Name of the client function called before the editor loads.</summary>
        [DefaultValue("")]
        protected virtual string OnClientPreLoad
        {
            get { return GetViewStateValue("OnClientPreLoad", string.Empty); }
            set { ViewState["OnClientPreLoad"] = value; }
        }

        /// <summary>Scripts the page loads for the editor; none of its own.</summary>
        protected virtual IEnumerable<ScriptReference> GetScriptReferences()
        {
            return new List<ScriptReference>();
        }

        IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
        {
            return GetScriptReferences();
        }

        IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
        {
            return new ScriptDescriptor[0];
        }

        /// <summary>The content with the configured filters applied.</summary>
        protected virtual string FilterContent(string content)
        {
            // Filtering runs only when the RemoveScripts bit is set and AllowScripts is false,
            // which the defaults give. Example: <p onclick='go()'>Hi</p><script>x()</script>
            // becomes <p>Hi</p>, the script element going first and the handler attribute second.
            if ((ContentFilters & EditorFilters.RemoveScripts) == EditorFilters.RemoveScripts && !AllowScripts)
            {
                content = ScriptElements.Replace(content, string.Empty);
                content = EventAttributes.Replace(content, string.Empty);
            }
            return content;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                ScriptManager manager = ScriptManager.GetCurrent(Page);
                if (manager != null)
                {
                    // RenderContents calls RegisterScriptDescriptors, which ScriptManager accepts
                    // only for a control registered here during PreRender.
                    manager.RegisterScriptControl(this);
                }
                if (!string.IsNullOrEmpty(OnClientPreLoad))
                {
                    // The key ClientID + "_PreLoad" registers the call once per editor. At startup
                    // the named function, if it is a function, gets the editor's element and an
                    // empty object.
                    Page.ClientScript.RegisterStartupScript(typeof(RadEditor), ClientID + "_PreLoad",
                        "if (typeof(" + OnClientPreLoad + ") == \"function\") { " + OnClientPreLoad + "(document.getElementById(\"" + ClientID + "\"), {}); }", true);
                }
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            // Example: skin Default and CssClass wide give class="RadEditor RadEditor_Default
            // wide"; with no CssClass the trailing part is left off.
            string css = "RadEditor RadEditor_" + RuntimeSkin;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Page != null)
            {
                ScriptManager manager = ScriptManager.GetCurrent(Page);
                if (manager != null && !DesignMode)
                {
                    manager.RegisterScriptDescriptors(this);
                }
            }
            // The textarea's name is UniqueID, the key under which LoadPostData finds the posted
            // text.
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_contentArea");
            writer.AddAttribute(HtmlTextWriterAttribute.Rows, "10");
            if (!Width.IsEmpty)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            }
            if (!Height.IsEmpty)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
            }
            if (!IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            // Encoding makes the markup show as text inside the textarea; the browser posts the
            // decoded text back, so Content round-trips unchanged.
            writer.Write(HttpUtility.HtmlEncode(Content));
            writer.RenderEndTag();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
            {
                // Makes the page call LoadPostData on every postback, including ones where the
                // textarea's value was not posted.
                Page.RegisterRequiresPostBack(this);
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            // A missing field or a disabled editor leaves Content as it is and reports no change.
            if (posted == null || !IsEnabled)
            {
                return false;
            }
            string content = FilterContent(posted);
            // The filtered text is compared with the stored Content, so a post that only re-adds
            // removed scripts counts as no change.
            if (content == Content)
            {
                return false;
            }
            Content = content;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }
    }
}
