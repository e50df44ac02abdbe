/*
 * Smart-tag actions for the ticker: the skin chooser is switched off, and the product name it
 * reports is "Rotator", the same string as the rotator action list.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadTickerDesignerActionList : RadWebControlDesignerActionList
    {
        private RadTickerDesigner _designer;

        public RadTickerDesignerActionList(RadTickerDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override bool EnableSkinChooser
        {
            get
            {
                return false;
            }
        }

        protected override string ProductName
        {
            get
            {
                return "Rotator";
            }
        }
    }
}
