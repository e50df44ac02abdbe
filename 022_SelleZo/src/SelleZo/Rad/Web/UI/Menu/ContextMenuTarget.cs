using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An element a context menu opens on.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class ContextMenuTarget
    {
    }

    /// <summary>The control of the given ID.</summary>
    public class ContextMenuControlTarget : ContextMenuTarget
    {
        [DefaultValue("")]
        public string ControlID { get; set; } = string.Empty;
    }

    /// <summary>The page element of the given client ID.</summary>
    public class ContextMenuElementTarget : ContextMenuTarget
    {
        [DefaultValue("")]
        public string ElementID { get; set; } = string.Empty;
    }

    /// <summary>Every page element of the given tag name.</summary>
    public class ContextMenuTagNameTarget : ContextMenuTarget
    {
        [DefaultValue("")]
        public string TagName { get; set; } = string.Empty;
    }

    /// <summary>The whole document.</summary>
    public class ContextMenuDocumentTarget : ContextMenuTarget
    {
    }
}
