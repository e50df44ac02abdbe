using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Xml;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The kinds of entries of a tool group.</summary>
    public enum EditorToolType
    {
        Button,
        Separator,
        DropDown,
        SplitButton,
        ToolStrip
    }

    /// <summary>An entry of a tool group: a tool or a separator.</summary>
    public abstract class EditorToolBase
    {
        public abstract EditorToolType Type { get; }
    }

    /// <summary>The line between two tools of a group.</summary>
    public class EditorSeparator : EditorToolBase
    {
        public override EditorToolType Type
        {
            get { return EditorToolType.Separator; }
        }
    }

    /// <summary>A tool (button, drop-down) of the editor's tool bar, by name ("Bold", "Copy"...).</summary>
    public class EditorTool : EditorToolBase
    {
        public override EditorToolType Type
        {
            get { return EditorToolType.Button; }
        }

        public EditorTool()
        {
        }

        public EditorTool(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>A tool that opens a list to choose from (font name, paragraph format...).</summary>
    public class EditorDropDown : EditorTool
    {
        public override EditorToolType Type
        {
            get { return EditorToolType.DropDown; }
        }
    }

    /// <summary>A button with a list of further choices beside it (undo, fore colour...).</summary>
    public class EditorSplitButton : EditorTool
    {
        public override EditorToolType Type
        {
            get { return EditorToolType.SplitButton; }
        }
    }

    /// <summary>A tool that opens a strip of related tools (insert table, format stripper...).</summary>
    public class EditorToolStrip : EditorTool
    {
        private readonly EditorToolCollection tools = new EditorToolCollection();

        public override EditorToolType Type
        {
            get { return EditorToolType.ToolStrip; }
        }

        public EditorToolCollection Tools
        {
            get { return tools; }
        }
    }

    public class EditorToolCollection : Collection<EditorToolBase>
    {
    }

    /// <summary>A group of tools shown together on the tool bar.</summary>
    public class EditorToolGroup
    {
        private readonly EditorToolCollection tools = new EditorToolCollection();

        public EditorToolCollection Tools
        {
            get { return tools; }
        }

        /// <summary>The tool of the name; null when the group has none.</summary>
        public EditorTool FindTool(string name)
        {
            return tools.OfType<EditorTool>().FirstOrDefault(t => t.Name == name);
        }
    }

    public class EditorToolGroupCollection : Collection<EditorToolGroup>
    {
    }

    /// <summary>What a control hands to its client-side object.</summary>
    public interface IScriptDescriptor
    {
        void AddProperty(string name, object value);
    }

    /// <summary>
    /// The editor's tool bar: tool groups, loaded from a tools file; below the content the bar of
    /// the edit modes (Design, Html, Preview) its EditModes allow.
    /// </summary>
    public partial class RadEditor
    {
        private readonly EditorToolGroupCollection tools = new EditorToolGroupCollection();

        public EditorToolGroupCollection Tools
        {
            get { return tools; }
        }

        /// <summary>Set once the tools come from a tools file; the designer clears it when it empties the tools.</summary>
        internal bool _toolsFileLoaded;

        /// <summary>The address of the tools file the tool bar is loaded from; empty for the tools given in markup.</summary>
        [DefaultValue("")]
        public virtual string ToolsFile
        {
            get { return GetViewStateValue("ToolsFile", string.Empty); }
            set { ViewState["ToolsFile"] = value; }
        }

        /// <summary>The user can resize the editor.</summary>
        [DefaultValue(true)]
        public virtual bool EnableResize
        {
            get { return GetViewStateValue("EnableResize", true); }
            set { ViewState["EnableResize"] = value; }
        }

        /// <summary>Name of the client function called when the editor has loaded.</summary>
        [DefaultValue("")]
        public virtual string OnClientLoad
        {
            get { return GetViewStateValue("OnClientLoad", string.Empty); }
            set { ViewState["OnClientLoad"] = value; }
        }

        /// <summary>
        /// Replaces the tools with those of a tools file: one group per "tools" element, one tool
        /// per "tool" element in it, named by its "name" attribute.
        /// </summary>
        public void LoadToolsFile(XmlDocument document)
        {
            _toolsFileLoaded = true;
            tools.Clear();
            foreach (XmlElement groupElement in document.GetElementsByTagName("tools"))
            {
                var group = new EditorToolGroup();
                foreach (XmlElement toolElement in groupElement.GetElementsByTagName("tool"))
                {
                    group.Tools.Add(new EditorTool(toolElement.GetAttribute("name")));
                }
                tools.Add(group);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!_toolsFileLoaded && ToolsFile.Length > 0 && Context != null)
            {
                var document = new XmlDocument();
                document.Load(MapPathSecure(ToolsFile));
                LoadToolsFile(document);
            }
            RenderBeginTag(writer);
            RenderToolBar(writer);
            RenderContents(writer);
            RenderEditModes(writer);
            RenderEndTag(writer);
        }

        private void RenderToolBar(HtmlTextWriter writer)
        {
            if (tools.Count == 0)
                return;

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "reToolBar");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            foreach (EditorToolGroup group in tools)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "reToolGroup");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                foreach (EditorToolBase entry in group.Tools)
                {
                    EditorTool tool = entry as EditorTool;
                    if (tool == null)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, "reSeparator");
                        writer.RenderBeginTag(HtmlTextWriterTag.Span);
                        writer.RenderEndTag();
                        continue;
                    }
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "reTool re" + tool.Name);
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, tool.Name);
                    writer.AddAttribute("data-tool", tool.Name);
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        /// <summary>The bar that switches between the edit modes EditModes allows.</summary>
        protected virtual void RenderEditModes(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "reEditorModes");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            foreach (EditModes mode in new[] { EditModes.Design, EditModes.Html, EditModes.Preview })
            {
                if ((EditModes & mode) == mode)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "reMode_" + mode.ToString().ToLower(CultureInfo.InvariantCulture));
                    writer.AddAttribute("data-mode", ((int)mode).ToString(CultureInfo.InvariantCulture));
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.WriteEncodedText(mode.ToString());
                    writer.RenderEndTag();
                }
            }
            writer.RenderEndTag();
        }

        /// <summary>Hands the editor's client properties to its client-side object.</summary>
        protected virtual void DescribeClientProperties(IScriptDescriptor descriptor)
        {
            DescribeProperty(descriptor, "onClientLoad", OnClientLoad, string.Empty);
            DescribeProperty(descriptor, "enableResize", EnableResize, true);
        }

        /// <summary>Hands the value over only when it differs from the client's default.</summary>
        protected void DescribeProperty(IScriptDescriptor descriptor, string name, object value, object defaultValue)
        {
            if (!Equals(value, defaultValue))
            {
                descriptor.AddProperty(name, value);
            }
        }
    }
}
