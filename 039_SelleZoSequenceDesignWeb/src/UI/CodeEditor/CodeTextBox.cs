/*
 * Turns a multi-line TextBox into an ASP.NET AJAX script control that loads CodeMirror on the
 * client. During PreRender it registers itself with the page's ScriptManager, injects the
 * CodeMirror stylesheet and script (plus an optional language-specific pair), and adds a submit
 * hook that calls the client component's onSubmit. During Render it registers its script
 * descriptors, which pass the language and sizing options to the client type loaded from an
 * embedded CodeTextBox.js resource. Language, LanguageBase and AutoSize live in view state, so
 * values set on one request survive postbacks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public class CodeTextBox : TextBox, IScriptControl
    {
        /// <summary>
        /// Cached result of the ScriptManager property, filled on first access within the request.
        /// </summary>
        private ScriptManager scriptManager;

        public CodeTextBox()
        {
        }

        /// <summary>
        /// Hidden from designers because the control always renders a textarea; the setter discards
        /// values so markup cannot switch it to single-line.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override TextBoxMode TextMode
        {
            get { return TextBoxMode.MultiLine; }
            set { }
        }

        public virtual string LanguageBase
        {
            // Passes Language as the fallback, so with Language "sql" and no LanguageBase set this
            // returns "sql" and the matching CodeMirror mode files are loaded.
            get { return ViewState.Get("LanguageBase", Language); }
            set { ViewState.Set("LanguageBase", value); }
        }

        public virtual string Language
        {
            get { return ViewState.Get("Language", string.Empty); }
            set { ViewState.Set("Language", value); }
        }

        /// <summary>
        /// When true, GetScriptDescriptors sends only _autoSize and ignores Width and Height.
        /// </summary>
        public virtual bool AutoSize
        {
            get { return ViewState.Get("AutoSize", false); }
            set { ViewState.Set("AutoSize", value); }
        }

        /// <summary>
        /// Renders a textarea element, consistent with TextMode being fixed to MultiLine.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Textarea; }
        }

        /// <summary>
        /// Looks up the page's ScriptManager once and throws if the control has no page or the page
        /// has no ScriptManager, so a script manager on the page is a precondition for rendering
        /// outside design mode.
        /// </summary>
        private ScriptManager ScriptManager
        {
            get
            {
                if (scriptManager == null)
                {
                    Page page = Page;
                    if (page == null)
                    {
                        throw ThrowUtilEx.WebCommonPageCannotBeNull(); 
                    }
                    scriptManager = ScriptManager.GetCurrent(page);
                    if (scriptManager == null)
                    {
                        throw ThrowUtilEx.WebCommonScriptManagerRequired(ID);
                    }
                }
                return scriptManager;
            }
        }

        /// <summary>
        /// Appended to each resource path, so files are requested as e.g. "lib/codemirror.min.css".
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            const string min = ".min";
            if (!DesignMode)
            {
                // Must happen in PreRender, because ScriptManager rejects
                // RegisterScriptDescriptors in Render for a control that was not registered here
                // first.
                ScriptManager.RegisterScriptControl(this);
                
                HtmlHead head = Page.Header;

                string langBase = LanguageBase;

                RegisterStyleSheet("codemirror.css", "~/Web/UI/Resources/Components/CodeMirror4.6/lib/codemirror" + min + ".css", "WorkflowEditorCss");
                RegisterJavascriptInclude("codemirror.js", "~/Web/UI/Resources/Components/CodeMirror4.6/lib/codemirror" + min + ".js");

                // With langBase "sql" this adds "lib/sql.min.css" under element id
                // "WorkflowEditorCsssql" and "lib/sql.min.js" under key "codemirrorsql.js"; an
                // empty langBase loads only the core library.
                if (!string.IsNullOrEmpty(langBase))
                {
                    RegisterStyleSheet("codemirror" + langBase + ".css", "~/Web/UI/Resources/Components/CodeMirror4.6/lib/" + langBase + min + ".css", "WorkflowEditorCss" + langBase);
                    RegisterJavascriptInclude("codemirror" + langBase + ".js", "~/Web/UI/Resources/Components/CodeMirror4.6/lib/" + langBase + min + ".js");
                }

                // Runs before every form submit: $find looks up the client component by ClientID
                // and calls its onSubmit, and the if guard keeps the submit going when the
                // component has not been created.
                ScriptManager.RegisterOnSubmitStatement(
                    this, typeof(CodeTextBox),
                    ClientID + "onSubmitScript",
                    "var control = $find(\"" + ClientID + "\"); " +
                    "if (control) { control.onSubmit(); }");
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// The element is written first, then the descriptors are queued so the client component is
        /// created for the element that was just rendered.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!DesignMode)
            {
                ScriptManager.RegisterScriptDescriptors(this);
            }
        }

        /// <summary>
        /// typeName must match the name the client script registers its type under, or $create
        /// cannot find it; every property name maps onto a client field.
        /// </summary>
        protected virtual IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            const string typeName = "SelleZo.Sequence.Design.Web.UI.CodeEditor.CodeTextBox";
            List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
            ScriptComponentDescriptor descriptor = new ScriptControlDescriptor(typeName, ClientID);
            descriptor.AddProperty("_language", Language);

            if (AutoSize)
            {
                descriptor.AddProperty("_autoSize", true);
            }
            else
            {
                // Empty units are left out so the client keeps its own size; a set value is sent
                // as its CSS string, e.g. Unit.Pixel(300) becomes "300px".
                if (Width != Unit.Empty)
                {
                    descriptor.AddProperty("_width", Width.ToString());
                }
                if (Height != Unit.Empty)
                {
                    descriptor.AddProperty("_height", Height.ToString());
                }
            }

            descriptors.Add(descriptor);

            return descriptors;

        }

        /// <summary>
        /// Loads the client class from a resource embedded in this assembly; NotifyScriptLoaded
        /// false stops ScriptManager from adding a Sys.Application.notifyScriptLoaded call to that
        /// script.
        /// </summary>
        protected virtual IEnumerable<ScriptReference> GetScriptReference()
        {
            ScriptReference reference = new ScriptReference("SelleZo.Sequence.Design.Web.UI.EmbeddedResources.CodeTextBox.js", typeof(CodeTextBox).Assembly.FullName);
            reference.NotifyScriptLoaded = false;
            return new[] { reference };
        }


        private static Dictionary<string, string> fingerprintCache = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// The script is registered under typeof(CodeTextBox) and the given name, so several
        /// editors on one page add the include only once.
        /// </summary>
        private void RegisterJavascriptInclude(string name, string virtualPath)
        {
            string virtualPathTag = GetFingerprint(virtualPath); 
            ScriptManager.RegisterClientScriptInclude(
                this, typeof(CodeTextBox),
                name,
                virtualPathTag);
        }

        /// <summary>
        /// Emits a script block rather than a link tag so the stylesheet can also be added to
        /// document.head after partial postbacks; the getElementById check on clientId skips the
        /// insert when a link with that id already exists. Each value is JavaScript-string-encoded
        /// before going inside the quoted literals.
        /// </summary>
        private void RegisterStyleSheet(string name, string virtualPath, string clientId)
        {
            string virtualPathTag = GetFingerprint(virtualPath); 

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("if (!document.getElementById('" + HttpUtility.JavaScriptStringEncode(clientId) + "')) {");
            sb.AppendLine("var link = document.createElement('link');");
            sb.AppendFormat("link.id = '{0}';", HttpUtility.JavaScriptStringEncode(clientId));
            sb.AppendLine("link.rel = 'stylesheet';");
            sb.AppendFormat("link.href = '{0}';", HttpUtility.JavaScriptStringEncode(virtualPathTag));
            sb.AppendLine("link.type = 'text/css';");
            sb.AppendLine("document.head.appendChild(link);}");

            ScriptManager.RegisterClientScriptBlock(Page, typeof(CodeTextBox), name, sb.ToString(), true);
        }

        /// <summary>
        /// The path returned by UrlUtility.GetFingerprint, not the raw virtual path, is what the
        /// browser is told to request.
        /// </summary>
        private string GetFingerprint(string virtualPath)
        {
            return UrlUtility.GetFingerprint(virtualPath); 
        }

        #region IScriptControl Members

        /// <summary>
        /// Explicit interface members forward to the protected virtual methods so subclasses can
        /// override the descriptor and reference lists.
        /// </summary>
        IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
        {
            return GetScriptDescriptors();
        }

        IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
        {
            return GetScriptReference();
        }

        #endregion
    }
}
