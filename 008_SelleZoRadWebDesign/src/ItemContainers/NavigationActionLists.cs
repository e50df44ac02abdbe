using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Smart-tag actions of the menu: editing its items and data bindings.</summary>
    public class RadMenuDesignerActionList : HierarchicalControlItemContainerActionList<RadMenuItem>
    {
        public RadMenuDesignerActionList(RadMenuDesigner designer, RadMenu menu)
            : base(designer, menu)
        {
        }
    }

    /// <summary>Smart-tag actions of the panel bar: editing its items and data bindings.</summary>
    public class RadPanelBarDesignerActionList : HierarchicalControlItemContainerActionList<RadPanelItem>
    {
        public RadPanelBarDesignerActionList(RadPanelBarDesigner designer, RadPanelBar panelBar)
            : base(designer, panelBar)
        {
        }
    }

    /// <summary>Smart-tag actions of the site map: editing its nodes and data bindings.</summary>
    public class RadSiteMapDesignerActionList : HierarchicalControlItemContainerActionList<RadSiteMapNode>
    {
        public RadSiteMapDesignerActionList(RadSiteMapDesigner designer)
            : base(designer, designer.Component)
        {
        }
    }

    /// <summary>Smart-tag actions of the tool bar: editing its buttons.</summary>
    public class RadToolBarActionList : ControlItemContainerActionList
    {
        public RadToolBarActionList(RadToolBarDesigner designer, RadToolBar toolBar)
            : base(designer, toolBar)
        {
        }
    }
}
