/*
 * Lists the IDs of RadListBox controls for a designer dropdown, leaving out the list box whose
 * action list is being edited.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class ListBoxIDTypeConverter : ControlIDConverter
    {
        private string listBoxID;

        protected override bool FilterControl(Control control)
        {
            return control is RadListBox && control.ID != listBoxID;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Set before the base call, because the base call runs FilterControl on each control
            // and that reads this ID.
            listBoxID = (((RadListBoxActionList)context.Instance).ListBox as Control).ID;
            return base.GetStandardValues(context);
        }
    }
}
