/*
 * Reuses the flat item editor for list box items. It only sets CopyValueFromText to false, turning
 * off that base editor behavior.
 */
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RadListBoxItemEditor : FlatControlItemEditor
    {
        public RadListBoxItemEditor(ControlItemContainer controlItemContainer, ControlItemContainerDesigner designer)
            : base(controlItemContainer, designer)
        { }

        protected override bool CopyValueFromText
        {
            get
            {
                return false;
            }
        }

    }
}
