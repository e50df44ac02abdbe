/*
 * Supplies the splitter's smart-tag list, changing only the product name and keeping the base
 * learning and skin options.
 */
using System.Web.UI.Design;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadSplitterDesignerActionList : RadWebControlDesignerActionList
    {
        private RadSplitterDesigner _designer;

        public RadSplitterDesignerActionList(RadSplitterDesigner designer, IComponent component)
            : base(designer, component)
        {
            this._designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "Splitter";
            }
        }
    }
}
