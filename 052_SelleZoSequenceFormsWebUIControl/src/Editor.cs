/*
 * A rich text editor built on the base editor that pins most of its configuration. Edit modes,
 * content filters, scripts, toolbar placement, content area mode, dialogs path, comments and CSS
 * files are sealed overrides whose getters return fixed values. Their setters still pass values to
 * the base class. These properties are hidden from the property grid, IntelliSense and designer
 * serialization. It adds an embedded client script, fixes the client pre-load handler name, and
 * replaces the default context menus with one clipboard menu for every tag.
 */
namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Forms.ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Web.UI;

    [ToolboxBitmap(typeof(Editor), "Toolbox.Editor.png")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.EditorDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.EditorDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [Description("Rich Text Editor")]
    public class Editor : RadEditor
    {
        /// <summary>
        /// Built on the first read of DefaultContextMenus and reused for the life of this instance.
        /// </summary>
        private EditorContextMenuCollection _defaultContextMenus;

        public Editor()
        {
        }

        /// <summary>
        /// Passes straight through to the base; it is sealed so derived editors cannot change how
        /// content is stored.
        /// </summary>
        public sealed override string Content
        {
            get
            {
                return base.Content;
            }
            set
            {
                base.Content = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override EditModes EditModes
        {
            get
            {
                // Always reports Design, whatever the setter has passed to the base.
                return EditModes.Design;
            }
            set
            {
                base.EditModes = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override EditorFilters ContentFilters
        {
            get
            {
                // A fixed filter combination cast from an integer; the value given to the setter
                // is never read back through this getter.
                return (EditorFilters)184309;
            }
            set
            {
                base.ContentFilters = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete]
        public sealed override bool AllowScripts
        {
            get
            {
                // Always false, and the property is also marked Obsolete, so code that uses it is
                // flagged.
                return false;
            }
            set
            {
                base.AllowScripts = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override EditorToolbarMode ToolbarMode
        {
            get
            {
                // The toolbar position is fixed at PageTop regardless of the setter.
                return EditorToolbarMode.PageTop;
            }
            set
            {
                base.ToolbarMode = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override EditorContentAreaMode ContentAreaMode
        {
            get
            {
                // The content area is fixed as a Div, whatever was set.
                return EditorContentAreaMode.Div;
            }
            set
            {
                base.ContentAreaMode = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override string ExternalDialogsPath
        {
            get
            {
                // Always an empty string, so no external dialogs path is reported to callers.
                return string.Empty;
            }
            set
            {
                base.ExternalDialogsPath = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override bool EnableComments
        {
            get
            {
                // Comments are always reported as disabled.
                return false;
            }
            set
            {
                base.EnableComments = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override string ContentAreaCssFile
        {
            get
            {
                // Always empty, so no content area stylesheet file is reported.
                return string.Empty;
            }
            set
            {
                base.ContentAreaCssFile = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override EditorCssFileCollection CssFiles
        {
            get
            {
                // A new empty collection is returned on every read, so anything added to it is not
                // kept.
                return new EditorCssFileCollection();
            }
        }

        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            // Copies the base script references and appends the embedded RichTextEditor.js
            // resource, resolved from the assembly of the runtime type.
            return new List<ScriptReference>(base.GetScriptReferences()) { new ScriptReference("SelleZo.Sequence.Forms.Web.UI.Controls.Editor.RichTextEditor.js", GetType().Assembly.FullName) };
        }

        protected sealed override string OnClientPreLoad
        {
            get
            {
                // The client pre-load handler is always the OnEditorPreLoad function name; values
                // passed to the setter are not returned here.
                return "OnEditorPreLoad";
            }
            set
            {
                base.OnClientPreLoad = value;
            }
        }

        public sealed override EditorContextMenuCollection DefaultContextMenus
        {
            get
            {
                // The single menu uses TagName "*" so it applies to any element, and lists six
                // clipboard tools; both the base default menus and any later setter are ignored.
                if (_defaultContextMenus == null)
                {
                    _defaultContextMenus = new EditorContextMenuCollection();
                    var sel = new EditorContextMenu();
                    sel.TagName = "*";
                    sel.Tools.AddRange(new string[] { "Cut", "Copy", "Paste", "PasteFromWord", "PastePlainText", "PasteAsHtml" });
                    _defaultContextMenus.Add(sel);
                }
                return _defaultContextMenus;
            }
        }
    }
}
