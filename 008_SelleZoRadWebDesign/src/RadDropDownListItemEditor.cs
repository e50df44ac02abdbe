/*
 * Item editor for a drop-down container that passes its container and designer unchanged to
 * FlatControlItemEditor and only overrides CopyValueFromText.
 */
using SelleZo.Rad.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    internal class RadDropDownListItemEditor : FlatControlItemEditor
    {
        public RadDropDownListItemEditor(ControlItemContainer controlItemContainer, ControlItemContainerDesigner designer)
            : base(controlItemContainer, designer)
        {

        }

        protected override bool CopyValueFromText
        {
            get
            {
                // Fixed to false for every instance.
                return false;
            }
        }
    }
}
