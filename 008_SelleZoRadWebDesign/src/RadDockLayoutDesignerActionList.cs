/*
 * Smart-tag action list for the dock layout designer that reports "Dock" as its product name and
 * otherwise relies on the base action list behavior.
 */
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
namespace SelleZo.Rad.Web.Design
{
    internal class RadDockLayoutDesignerActionList : RadWebControlDesignerActionList
    {
        private RadDockLayoutDesigner _designer;

        public RadDockLayoutDesignerActionList(RadDockLayoutDesigner designer, System.ComponentModel.IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get { return "Dock"; }
        }
    }
}
