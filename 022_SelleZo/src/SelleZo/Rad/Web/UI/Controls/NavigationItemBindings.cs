namespace SelleZo.Rad.Web.UI
{
    // The data bindings of the navigation controls' items, which the designers' binding editors create.

    /// <summary>A data binding of a menu's items.</summary>
    public class RadMenuItemBinding
    {
    }

    /// <summary>A data binding of a panel bar's items.</summary>
    public class RadPanelItemBinding
    {
    }

    /// <summary>A data binding of a site map's nodes.</summary>
    public class RadSiteMapNodeBinding
    {
    }

    /// <summary>A data binding of a tab strip's tabs.</summary>
    public class RadTabBinding
    {
    }

    /// <summary>A data binding of a tree view's nodes.</summary>
    public class RadTreeNodeBinding
    {
    }
}
