using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    // The lists the editor's drop-down tools offer (colours, CSS classes, fonts, links, paragraph
    // formats, font sizes) and its content area's stylesheets; each entry is what the page's markup
    // gives it as an item of the list.

    /// <summary>A colour of the fore/back colour tools: its value and the name shown for it.</summary>
    public class EditorColor
    {
        public EditorColor()
        {
        }

        public EditorColor(string value, string title)
        {
            Value = value;
            Title = title;
        }

        [DefaultValue("")]
        public string Value { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Title { get; set; } = string.Empty;
    }

    public class EditorColorCollection : Collection<EditorColor>
    {
    }

    /// <summary>A CSS class of the apply-class tool: its class name and the name shown for it.</summary>
    public class EditorCssClass
    {
        public EditorCssClass()
        {
        }

        public EditorCssClass(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Value { get; set; } = string.Empty;
    }

    public class EditorCssClassCollection : Collection<EditorCssClass>
    {
    }

    /// <summary>A stylesheet of the content area, by its address.</summary>
    public class EditorCssFile
    {
        public EditorCssFile()
        {
        }

        public EditorCssFile(string value)
        {
            Value = value;
        }

        [DefaultValue("")]
        public string Value { get; set; } = string.Empty;
    }

    /// <summary>A font of the font-name tool.</summary>
    public class EditorFont
    {
        public EditorFont()
        {
        }

        public EditorFont(string value)
        {
            Value = value;
        }

        [DefaultValue("")]
        public string Value { get; set; } = string.Empty;
    }

    public class EditorFontCollection : Collection<EditorFont>
    {
    }

    /// <summary>A link of the custom-links tool; a link may hold further links under it.</summary>
    public class EditorLink
    {
        private readonly EditorLinkCollection childLinks = new EditorLinkCollection();

        public EditorLink()
        {
        }

        public EditorLink(string name, string href)
        {
            Name = name;
            Href = href;
        }

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Href { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Target { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ToolTip { get; set; } = string.Empty;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorLinkCollection ChildLinks
        {
            get { return childLinks; }
        }
    }

    public class EditorLinkCollection : Collection<EditorLink>
    {
    }

    /// <summary>A format of the paragraph tool: the tag it applies ("&lt;h1&gt;") and the name shown for it.</summary>
    public class EditorParagraph
    {
        public EditorParagraph()
        {
        }

        public EditorParagraph(string value, string title)
        {
            Value = value;
            Title = title;
        }

        [DefaultValue("")]
        public string Value { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Title { get; set; } = string.Empty;
    }

    public class EditorParagraphCollection : Collection<EditorParagraph>
    {
    }

    /// <summary>A size of the real-font-size tool ("12px").</summary>
    public class EditorRealFontSize
    {
        public EditorRealFontSize()
        {
        }

        public EditorRealFontSize(string value)
        {
            Value = value;
        }

        [DefaultValue("")]
        public string Value { get; set; } = string.Empty;
    }

    public class EditorRealFontSizeCollection : Collection<EditorRealFontSize>
    {
    }

    /// <summary>The lists of the editor's drop-down tools.</summary>
    public partial class RadEditor
    {
        private EditorColorCollection colors;
        private EditorCssClassCollection cssClasses;
        private EditorFontCollection fontNames;
        private EditorLinkCollection links;
        private EditorParagraphCollection paragraphs;
        private EditorRealFontSizeCollection realFontSizes;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorColorCollection Colors
        {
            get { return colors ?? (colors = new EditorColorCollection()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorCssClassCollection CssClasses
        {
            get { return cssClasses ?? (cssClasses = new EditorCssClassCollection()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorFontCollection FontNames
        {
            get { return fontNames ?? (fontNames = new EditorFontCollection()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorLinkCollection Links
        {
            get { return links ?? (links = new EditorLinkCollection()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorParagraphCollection Paragraphs
        {
            get { return paragraphs ?? (paragraphs = new EditorParagraphCollection()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorRealFontSizeCollection RealFontSizes
        {
            get { return realFontSizes ?? (realFontSizes = new EditorRealFontSizeCollection()); }
        }
    }
}
