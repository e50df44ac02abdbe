/*
 * Smart-tag action list for the dock zone designer that reports "Dock" as its product name and
 * otherwise relies on the base action list behavior.
 */
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
namespace SelleZo.Rad.Web.Design
{
    internal class RadDockZoneDesignerActionList : RadWebControlDesignerActionList
    {
        private RadDockZoneDesigner _designer;

        public RadDockZoneDesignerActionList(RadDockZoneDesigner designer, System.ComponentModel.IComponent component)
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
