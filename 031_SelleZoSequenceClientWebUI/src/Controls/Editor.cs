/*
 * Extends the RadEditor with flags kept in view state and applies them through the page life
 * cycle. CreateChildControls loads the toolbar layout from one of two embedded XML resources.
 * OnPreRender fixes the edit modes and emits a client script with the chosen mode and bottom-bar
 * flag. The render overrides style a disabled editor and hide the edit-mode bar. An embedded
 * script is added to the base script references, and OnLoad names EditorLoad as the client load
 * handler.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Resources;
using System.Collections.Generic;

using System.Xml;
using System.Reflection;
using System.Text;
using SelleZo.Rad.Web;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    public class Editor : RadEditor
    {

        #region Public properties



        /// <summary>
        /// Read in RenderEditModes to hide the edit-mode bar, and written into the showBottomZone
        /// script variable; it reads as true when never set.
        /// </summary>
        public bool DisplayBottomToolBar
        {
            get { return ViewState.Get<bool>("DisplayBottomToolBar", true); }
            set { ViewState.Set<bool>("DisplayBottomToolBar", value); }
        }

        /// <summary>
        /// Chooses which embedded tools file CreateChildControls loads, so it only has an effect if
        /// set before the child controls are created.
        /// </summary>
        public bool ShowCopyPasteButtons
        {
            get { return ViewState.Get<bool>("ShowCopyPasteButtons", true); }
            set { ViewState.Set<bool>("ShowCopyPasteButtons", value); }
        }

        /// <summary>
        /// Determines whether the buttons HTML/Design tabs appear.
        /// </summary>
        public bool EnableHtmlDesigntime
        {
            // When false, OnPreRender narrows EditModes to Html only, after first allowing both
            // Design and Html.
            get { return ViewState.Get<bool>("EnableHtmlDesigntime", true); }
            set { ViewState.Set<bool>("EnableHtmlDesigntime", value); }
        }

        /// <summary>
        /// Emitted as its integer value in the editorMode script variable; it reads as Design when
        /// never set.
        /// </summary>
        public EditModes ActiveEditMode
        {
            get { return ViewState.Get<EditModes>("ActiveEditMode", EditModes.Design); }
            set { ViewState.Set<EditModes>("ActiveEditMode", value); }
        }

        /// <summary>
        /// Handed to the client object as supportsExpressions through DescribeClientProperties; it
        /// reads as false when never set.
        /// </summary>
        [ClientControlProperty]
        public bool SupportsExpressions
        {
            get { return ViewState.Get<bool>("SupportsExpressions", false); }
            set { ViewState.Set<bool>("SupportsExpressions", value); }
        }
        #endregion

        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            // Keeps every base reference and appends HtmlEditor.js, loaded as an embedded resource
            // from this assembly.
            return new List<ScriptReference>(base.GetScriptReferences())
                       {
                           new ScriptReference("SelleZo.Sequence.Client.Web.UI.Script.HtmlEditor.js", GetType().Assembly.FullName)
                       };

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.OnClientLoad = "EditorLoad";

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            XmlDocument doc = new XmlDocument();

            // The resource name picks the layout without copy and paste buttons when they are
            // switched off; LoadToolsFile then fills the Tools collection from the chosen
            // document.
            if (!ShowCopyPasteButtons)
                doc.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("SelleZo.Sequence.Client.Web.UI.Controls.DefaultEditorToolsNoCopyPaste.xml"));
            else
                doc.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("SelleZo.Sequence.Client.Web.UI.Controls.DefaultEditorTools.xml"));

            LoadToolsFile(doc);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Set after base.OnPreRender and allows both modes; the check at the end may still
            // narrow it to Html only.
            this.EditModes = EditModes.Design | EditModes.Html;

            StringBuilder sb = new StringBuilder();

            // The enum is written as a number, and the bool as lowercase true or false, so both
            // are valid JavaScript literals.
            sb.AppendFormat("var editorMode={0};", (int)this.ActiveEditMode);
            sb.AppendFormat("var showBottomZone={0};", this.DisplayBottomToolBar.ToString().ToLower());

            this.ContentAreaCssFile = SkinRegistrar.GetWebResourceUrl(this.Page, typeof(Editor), "SelleZo.Sequence.Client.Web.UI.Skins.EditorContentArea.css");
            // The block is keyed by this type and the fixed name changeState, so with several
            // editors on one page only the first registration is emitted.
            this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "changeState", sb.ToString(), true);

            if (!this.EnableHtmlDesigntime)
                this.EditModes = EditModes.Html;
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // AddStyleAttribute and AddAttribute apply to the next tag written, so they must come
            // before base.RenderBeginTag to land on the editor's outer element.
            if (!Enabled)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#fff");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "greytext");
                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "1px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderColor, "#c2c2c2");

                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            base.RenderBeginTag(writer);
        }

        protected override void RenderEditModes(HtmlTextWriter writer)
        {
            // The same attribute-before-render order puts display:none on the element the base
            // writes for the edit-mode bar.
            if (!DisplayBottomToolBar)
                writer.AddAttribute(HtmlTextWriterAttribute.Style, "display:none;");
            base.RenderEditModes(writer);
        }

        /// <summary>
        /// Searches every group; FindTool yields a single tool, so each call removes at most one
        /// tool of that name per group.
        /// </summary>
        private void RemoveTool(string name)
        {
            foreach (EditorToolGroup group in Tools)
            {
                EditorTool tool = group.FindTool(name);
                if (tool != null)
                    group.Tools.Remove(tool);
            }
        }

        /// <summary>
        /// Groups form the outer loop and names the inner one, so each name is looked up in every
        /// group.
        /// </summary>
        private void RemoveTools(IEnumerable<string> names)
        {
            foreach (EditorToolGroup group in Tools)
            {
                foreach (string name in names)
                {
                    EditorTool tool = group.FindTool(name);
                    if (tool != null)
                        group.Tools.Remove(tool);
                }
            }
        }

        /// <summary>
        /// Empties each group's tool list but leaves the groups themselves in Tools.
        /// </summary>
        private void RemoveAllTools()
        {
            foreach (object o in Tools)
            {
                EditorToolGroup group = (EditorToolGroup)o;
                group.Tools.Clear();
            }

        }

        protected override void DescribeClientProperties(IScriptDescriptor descriptor)
        {
            // Adds supportsExpressions, with false as its default, before the base describes its
            // own properties.
            base.DescribeProperty(descriptor, "supportsExpressions", SupportsExpressions, false);

            base.DescribeClientProperties(descriptor);
        }
    }
}
