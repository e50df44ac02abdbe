using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    // The controls the skins assembly names by type. Each renders as a div styled by its skin;
    // their own client behaviour is not part of this library.

    /// <summary>Panel shown over an area while an AJAX request runs.</summary>
    [EmbeddedSkin("Ajax")]
    public partial class RadAjaxLoadingPanel : RadWebControl
    {
    }

    [EmbeddedSkin("Dock")]
    public partial class RadDock : RadWebControl
    {
    }

    [EmbeddedSkin("DropDownList")]
    public partial class RadDropDownList : ControlItemContainer
    {
    }

    [EmbeddedSkin("DropDownTree")]
    public class RadDropDownTree : RadWebControl
    {
    }

    [EmbeddedSkin("Editor")]
    public partial class RadEditor : RadWebControl
    {
    }

    [EmbeddedSkin("FileExplorer")]
    public class RadFileExplorer : RadWebControl
    {
    }

    [EmbeddedSkin("Filter")]
    public partial class RadFilter : RadWebControl
    {
    }

    [EmbeddedSkin("FormDecorator")]
    public partial class RadFormDecorator : RadWebControl
    {
    }

    [EmbeddedSkin("Gantt")]
    public class RadGantt : RadWebControl
    {
    }

    [EmbeddedSkin("HtmlChart")]
    public partial class RadHtmlChart : RadWebControl
    {
    }

    [EmbeddedSkin("HyperLink")]
    public class RadHyperLink : RadWebControl
    {
        public RadHyperLink()
            : base(HtmlTextWriterTag.A)
        {
        }
    }

    [EmbeddedSkin("Button")]
    public class RadImageButton : RadWebControl
    {
        public RadImageButton()
            : base(HtmlTextWriterTag.Button)
        {
        }
    }

    [EmbeddedSkin("RadioButtonList")]
    public class RadRadioButtonList : RadWebControl
    {
    }

    [EmbeddedSkin("TreeList")]
    public partial class RadTreeList : RadDataBoundControl
    {
    }

    [EmbeddedSkin("TreeMap")]
    public class RadTreeMap : RadWebControl
    {
    }

    [EmbeddedSkin("TreeView")]
    public partial class RadTreeView : RadWebControl
    {
    }

    [EmbeddedSkin("Upload")]
    public partial class RadUpload : RadWebControl
    {
    }

    [EmbeddedSkin("Window")]
    public abstract partial class RadWindowBase : RadWebControl
    {
    }

    [EmbeddedSkin("Wizard")]
    public partial class RadWizard : RadWebControl
    {
    }

    /// <summary>Holder of the stylesheets of the library's user-control dialogs ("Widgets").</summary>
    public class UserControlResources
    {
    }
}
