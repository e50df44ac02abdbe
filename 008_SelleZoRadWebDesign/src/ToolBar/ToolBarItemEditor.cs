using SelleZo.Rad.Web.Design;

namespace SelleZo.Rad.Web.UI.Design.ToolBar
{
    /// <summary>Item editor of the tool bar: its buttons, drop-downs and split buttons.</summary>
    public class ToolBarItemEditor : ControlItemContainerEditor
    {
        public ToolBarItemEditor(RadToolBar toolBar, ControlItemContainerDesigner designer)
            : base(toolBar, designer)
        {
        }
    }
}
